using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.Account.Helpers
{
    /// <summary>
    ///  Class for some serialisation operation
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        ///	 Serialize object to XML file with filename
        /// </summary>
        public static void SerializeToXml(object obj, string filename)
        {
            using (FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
                SerializeToXml(obj, stream);
        }

        /// <summary>
        ///	 Serialize object to XML file with pre-opened file stream
        /// </summary>
        public static void SerializeToXml(this object obj, Stream stream)
        {
            new XmlSerializer(obj.GetType()).Serialize(stream, obj);
        }

        /// <summary>
        ///	 Deserialize object from XML file with filename
        /// </summary>
        public static T DeserializeFromXml<T>(string filename)
        {
            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return DeserializeFromXml<T>(stream);
        }
        
        /// <summary>
        ///	 Deserialize object from XML file with pre-opened file stream
        /// </summary>
        public static T DeserializeFromXml<T>(this Stream stream)
        {
            using (XmlReader xmlReader = XmlReader.Create(stream, new XmlReaderSettings { CheckCharacters = false }))
                return (T)new XmlSerializer(typeof(T)).Deserialize(xmlReader);
        }

        /// <summary>
        ///	 Binary serialize object to file with filename
        /// </summary>
        public static void SerializeToRaw(object obj, string filename)
        {
            using (FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
                SerializeToRaw(obj, stream);
        }

        /// <summary>
        ///	 Binary serialize object to file with pre-opened file stream
        /// </summary>
        public static void SerializeToRaw(object obj, Stream stream)
        {
            new BinaryFormatter().Serialize(stream, obj);
        }

        /// <summary>
        ///	  Deserialize object from binary file with filename
        /// </summary>
        public static T DeserializeFromRaw<T>(string filename)
        {
            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return DeserializeFromRaw<T>(stream);
        }

        /// <summary>
        ///	 Deserialize object from binary file with pre-opened file stream
        /// </summary>
        public static T DeserializeFromRaw<T>(Stream stream)
        {
            return (T)new BinaryFormatter().Deserialize(stream);
        }
        
        /// <summary>
        ///	 Deep clone any object with sub-objects
        /// </summary>
        public static T DeepClone<T>(this T original)
        {
            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter { Context = new StreamingContext(StreamingContextStates.Clone) };
                formatter.Serialize(ms, original);
                ms.Position = 0;

                return (T)formatter.Deserialize(ms);
            }
        }
    }
}
