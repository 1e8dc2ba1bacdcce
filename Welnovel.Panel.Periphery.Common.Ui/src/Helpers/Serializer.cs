/*
 * Saves and loads objects as XML through XmlSerializer or as binary through BinaryFormatter; each
 * file overload opens a FileStream and passes it to the matching stream overload. Binary loading
 * installs a RawBinder built from the requested type, so the data can name only that type, its
 * element types and the declared types of its serialized fields, followed recursively through base
 * classes; any other type name throws SerializationException. DeepClone copies an object graph by
 * a binary round trip through memory, without a binder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
            // FileMode.Create replaces an existing file, and FileShare.Read lets other readers
            // open it while writing goes on.
            using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
                SerializeToXml(obj, stream);
        }

        public static void SerializeToXml(object obj, Stream stream)
        {
            // The serializer is built for the object's runtime type, not for the declared
            // parameter type.
            new XmlSerializer(obj.GetType()).Serialize(stream, obj);
        }

        public static T DeserializeFromXml<T>(string filename)
        {
            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return DeserializeFromXml<T>(stream);
        }

        public static T DeserializeFromXml<T>(Stream stream)
        {
            // With CheckCharacters off, the reader does not reject characters outside the legal
            // XML character range.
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
            return (T)new BinaryFormatter { Binder = new RawBinder(typeof(T)) }.Deserialize(stream);
        }

        public static T DeepClone<T>(this T original)
        {
            using (var stream = new MemoryStream())
            {
                // The Clone context state is what ISerializable constructors and serialization
                // callbacks see during the copy.
                var formatter = new BinaryFormatter { Context = new StreamingContext(StreamingContextStates.Clone) };
                formatter.Serialize(stream, original);
                stream.Position = 0;

                return (T)formatter.Deserialize(stream);
            }
        }
        #endregion
    }

    /// <summary>
    /// Lets raw data name only the type it is read as and the types that its serialized fields
    /// declare; any other type is refused.
    /// </summary>
    internal class RawBinder : SerializationBinder
    {
        private readonly HashSet<Type> _types = new HashSet<Type>();

        public RawBinder(Type type)
        {
            Add(type);
        }

        private void Add(Type type)
        {
            // A null type or one already in the set ends the recursion, so types that refer to
            // themselves, directly or through their fields, are walked once.
            if (type == null || !_types.Add(type))
                return;
            Add(type.GetElementType());
            // Base types are walked with DeclaredOnly so the private fields of every level are
            // visited; a field declared as an interface or base class admits only that declared
            // type, so data naming a derived type stored in it is refused.
            for (; type != null; type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsNotSerialized)
                        Add(field.FieldType);
        }

        /// <summary>
        /// Types are matched on FullName alone, and the assembly name in the data is ignored.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type type in _types)
                if (type.FullName == typeName)
                    return type;
            throw new SerializationException("Type not allowed in raw data: " + typeName);
        }
    }
}
