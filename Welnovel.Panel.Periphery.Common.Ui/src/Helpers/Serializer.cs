using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.Panel.Periphery.Common.Ui.Helpers
{
    public static class Serializer
    {
        #region Xml
        public static void SerializeToXml(object obj, string filename)
        {
            // FileMode.Create truncates an existing file, and other processes may still read it
            // while it is written.
            using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
                SerializeToXml(obj, stream);
        }

        public static void SerializeToXml(object obj, Stream stream)
        {
            // The serializer is built from the runtime type, so a derived object writes its own
            // members, not only the declared ones.
            new XmlSerializer(obj.GetType()).Serialize(stream, obj);
        }

        public static T DeserializeFromXml<T>(string filename)
        {
            // ReadWrite sharing lets the file be read even while another writer holds it open.
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return DeserializeFromXml<T>(stream);
        }

        public static T DeserializeFromXml<T>(Stream stream)
        {
            // With character checking off, characters invalid in XML are read back instead of
            // raising an exception.
            var xmlReaderSettings = new XmlReaderSettings { CheckCharacters = false };
            using (var xmlreader = XmlReader.Create(stream, xmlReaderSettings))
                return (T)new XmlSerializer(typeof(T)).Deserialize(xmlreader);
        }
        #endregion

        #region binary
        public static void SerializeToRaw(object obj, string filename)
        {
            using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
                SerializeToRaw(obj, stream);
        }

        public static void SerializeToRaw(object obj, Stream stream)
        {
            new BinaryFormatter().Serialize(stream, obj);
        }

        public static T DeserializeFromRaw<T>(string filename)
        {
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return DeserializeFromRaw<T>(stream);
        }

        public static T DeserializeFromRaw<T>(Stream stream)
        {
            return (T)new BinaryFormatter().Deserialize(stream);
        }

        /// <summary>
        /// Round-trips the whole object graph, so every reachable object must be serializable; the
        /// Clone context reaches any serialization callbacks.
        /// </summary>
        public static T DeepClone<T>(this T original)
        {
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter { Context = new StreamingContext(StreamingContextStates.Clone) };
                formatter.Serialize(stream, original);
                // Rewinds the stream so deserialization starts at the first written byte.
                stream.Position = 0;

                return (T)formatter.Deserialize(stream);
            }
        }
        #endregion
    }
}
