/*
 * XML serialization helpers built on XmlSerializer, writing any type to a stream or a file and
 * reading it back; each serializer is created for the compile-time type T.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Welnovel.AnalogTransmitter.Helpers
{
    public static class Serializer
    {
        public static void Serialize<T>(this T source, Stream stream)
        {
            var ser = new XmlSerializer(typeof(T));
            ser.Serialize(stream, source);
        }

        public static T Deserialize<T>(Stream stream)
        {
            var ser = new XmlSerializer(typeof(T));
            return (T)ser.Deserialize(stream);
        }

        public static void Serialize<T>(this T source, String fileName)
        {
            // FileMode.Create overwrites an existing file.
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
            {
                Serialize(source, stream);
            }
        }

        public static T Deserialize<T>(String fileName)
        {
            T res;
            try
            {
                // A missing file, or any read or parse error, yields default(T), which is null for
                // reference types; the stream overloads let exceptions propagate.
                if (!File.Exists(fileName))
                {
                    res = default(T);
                }
                else
                {
                    using (var stream = new FileStream(fileName, FileMode.Open))
                    {
                        res = Deserialize<T>(stream);
                    }
                }
            }
            catch(Exception)
            {
                res = default(T);
            }
            return res;
        }
    }
}
