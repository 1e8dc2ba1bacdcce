/*
 * Extension and static helpers write an XmlSerializer-compatible object as XML to a stream, a file
 * or a string, and read it back. The file methods wrap the stream methods, opening and disposing a
 * FileStream around them. Both deserializers read through an XmlReader built by
 * CreateReaderSettings, so a document that contains a DTD is rejected and no external resources
 * are fetched.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace UPSMonitor.Helpers
{
    public static class Serializer
    {
        public static Stream SerializeToStream<T>(this T source, Stream stream)
        {
            // A null stream is replaced by a new MemoryStream, which is returned positioned at its
            // end, so a caller must rewind it before reading.
            if (stream == null)
                stream = new MemoryStream();

            var serializer = new XmlSerializer(typeof(T));
            serializer.Serialize(stream, source); return stream;
        }


        public static void SerializeToFile<T>(this T source, string fileName)
        {
            // FileMode.Create truncates an existing file, and other readers may open it while it
            // is being written.
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                source.SerializeToStream(stream);
            }
        }

        public static string SerializeToStrig<T>(this T source)
        {
            using (var stringWriter = new StringWriter())
            {
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(stringWriter, source);
                return stringWriter.ToString();
            }
        }


        public static T DeserializeFromStream<T>(Stream stream)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = XmlReader.Create(stream, CreateReaderSettings()))
            {
                return (T)(serializer.Deserialize(reader));
            }
        }

        public static T DeserializeFromFile<T>(string fileName)
        {
            // FileShare.ReadWrite lets another process keep the file open for writing while it is
            // read.
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return DeserializeFromStream<T>(stream);
            }
        }

        public static T DeserializeFromString<T>(string source)
        {
            using (var stringReader = new StringReader(source))
            using (var reader = XmlReader.Create(stringReader, CreateReaderSettings()))
            {
                var serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(reader);
            }
        }

        private static XmlReaderSettings CreateReaderSettings()
        {
            return new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
        }
    }
}
