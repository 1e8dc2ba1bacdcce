/*
 * Saves and loads objects as XML or as binary-formatter data, through either a caller's stream or
 * a named file, and deep-copies objects by a binary round trip. Each file overload only opens a
 * FileStream and hands it to the matching stream overload, which does the work. XML serializers
 * are built once per type and reused from a thread-safe cache.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.Cryptography.Helpers
{
    public static class Serializer
    {
        private static XmlSerializer GetXmlSerializer(Type type)
        {
            // Under contention GetOrAdd may run the factory more than once, but only one
            // serializer per type is stored and returned.
            return Cache.GetOrAdd(type, t => new XmlSerializer(t));
        }

        private static readonly ConcurrentDictionary<Type, XmlSerializer> Cache = new ConcurrentDictionary<Type, XmlSerializer>();

        public static void SerializeToXml(object obj, string filename)
        {
            // FileMode.Create truncates an existing file, and FileShare.Read still lets others
            // read it during the write.
            using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                SerializeToXml(obj, stream);
            }
        }

        public static void SerializeToXml(object obj, Stream stream)
        {
            // The serializer is chosen by the runtime type, so a null obj throws here.
            GetXmlSerializer(obj.GetType()).Serialize(stream, obj);
        }

        public static T DeserializeFromXml<T>(string filename)
        {
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return DeserializeFromXml<T>(stream);
            }
        }

        public static T DeserializeFromXml<T>(Stream stream)
        {
            // With CheckCharacters off, characters that are invalid in XML do not make the reader
            // throw.
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { CheckCharacters = false }))
            {
                return (T)GetXmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static void SerializeToRaw(object obj, string filename)
        {
            using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                SerializeToRaw(obj, stream);
            }
        }

        public static void SerializeToRaw(object obj, Stream stream)
        {
            new BinaryFormatter().Serialize(stream, obj);
        }

        public static T DeserializeFromRaw<T>(string filename)
        {
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return DeserializeFromRaw<T>(stream);
            }
        }

        public static T DeserializeFromRaw<T>(Stream stream)
        {
            return (T)new BinaryFormatter().Deserialize(stream);
        }

        /// <summary>
        /// Used to deep copy an object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="original"></param>
        /// <returns></returns>
        public static T DeepClone<T>(this T original)
        {
            using (var stream = new MemoryStream())
            {
                // The Clone context lets serialization callbacks tell a deep copy apart from a
                // save.
                var formatter = new BinaryFormatter
                {
                    Context = new StreamingContext(StreamingContextStates.Clone)
                };
                formatter.Serialize(stream, original);
                // Rewinding is needed because Serialize leaves the position at the end of the
                // written data.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
