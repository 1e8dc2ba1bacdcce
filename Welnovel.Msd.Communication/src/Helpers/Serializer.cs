/*
 * Provides XML and BinaryFormatter persistence helpers plus a deep clone. The XML paths share one
 * XmlSerializer per type, cached in a concurrent dictionary, and the file overloads open a
 * FileStream and defer to the stream overloads. Deserializing with an unknown-element callback
 * locks the cached serializer, records unknown elements during the parse, detaches the handler,
 * and only then calls the callback with the finished object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.Msd.Communication.Helpers
{
    /// <summary>
    /// 序列化辅助类
    /// </summary>
    public static class Serializer
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> Cache = new ConcurrentDictionary<Type, XmlSerializer>();

        private static XmlSerializer GetXmlSerializer(Type type)
        {
            // Each type's serializer is built once and reused. Under a race GetOrAdd may run the
            // factory twice, but only one instance is stored.
            return Cache.GetOrAdd(type, t => new XmlSerializer(t));
        }

        /// <summary>
        /// 序列化为XML文件
        /// </summary>
        public static void SerializeToXml(object obj, string filename)
        {
            // FileMode.Create truncates an existing file, and FileShare.Read lets others read it
            // while it is being written.
            using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                SerializeToXml(obj, stream);
            }
        }

        /// <summary>
        /// 序列化为XML流
        /// </summary>
        public static void SerializeToXml(object obj, Stream stream)
        {
            //忽略默认的命名空间
            var xmlns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps the default xsi and xsd
            // declarations off the root element.
            xmlns.Add(string.Empty, string.Empty);
            //序列化
            GetXmlSerializer(obj.GetType()).Serialize(stream, obj, xmlns);
        }

        /// <summary>
        /// 从XML文件反序列化
        /// </summary>
        public static T DeserializeFromXml<T>(string filename)
        {
            return DeserializeFromXml<T>(filename, null);
        }

        /// <summary>
        /// 从XML文件反序列化, 并提供未知元素处理方法
        /// </summary>
        public static T DeserializeFromXml<T>(string filename, XmlElementEventHandler onUnknown)
        {
            // FileShare.ReadWrite allows opening a file that another handle still has open for
            // writing.
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return DeserializeFromXml<T>(stream, onUnknown);
            }
        }

        /// <summary>
        /// 从XML流反序列化
        /// </summary>
        public static T DeserializeFromXml<T>(Stream stream)
        {
            return DeserializeFromXml<T>(stream, null);
        }

        /// <summary>
        /// 从XML流反序列化, 并提供未知元素处理方法
        /// </summary>
        public static T DeserializeFromXml<T>(Stream stream, XmlElementEventHandler onUnknown)
        {
            // Turning off CheckCharacters lets the reader accept characters that XML forbids
            // instead of throwing.
            var settings = new XmlReaderSettings { CheckCharacters = false };
            using (var reader = XmlReader.Create(stream, settings))
            {
                var serializer = GetXmlSerializer(typeof(T));
                // Without a callback no handler is attached, so this path takes no lock.
                if (onUnknown == null) return (T)serializer.Deserialize(reader);
                // The lock keeps another call's unknown elements from landing in this call's list
                // while the handler is attached to the shared serializer.
                lock (serializer) //由于需要对XmlSerializer的事件进行处理，因此需要加锁
                {
                    var args = new List<XmlElementEventArgs>();
                    XmlElementEventHandler AppendArgs = (sender, a) => //将未知元素事件记录下来
                    {
                        // Events whose Element is null are skipped.
                        if (a.Element != null) args.Add(a); //确保该元素是有效的
                    };
                    serializer.UnknownElement += AppendArgs;
                    T result;
                    try
                    {
                        result = (T)serializer.Deserialize(reader);
                    }
                    finally
                    {
                        // The handler is removed even when deserialization throws, so the cached
                        // serializer keeps no reference to this list.
                        serializer.UnknownElement -= AppendArgs;
                    }
                    //统一处理未知的元素
                    foreach (var arg in args) onUnknown(result, arg);
                    // Callbacks have already run by this point, in recorded order, each receiving
                    // the completed result.
                    return result;
                }
            }
        }
        /// <summary>
        /// 序列化为文件
        /// </summary>
        public static void SerializeToRaw(object obj, string filename)
        {
            using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                SerializeToRaw(obj, stream);
            }
        }

        /// <summary>
        /// 序列化为流
        /// </summary>
        public static void SerializeToRaw(object obj, Stream stream)
        {
            // BinaryFormatter requires obj's type and every member it reaches to be serializable.
            new BinaryFormatter().Serialize(stream, obj);
        }

        /// <summary>
        /// 从文件反序列化
        /// </summary>
        public static T DeserializeFromRaw<T>(string filename)
        {
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return DeserializeFromRaw<T>(stream);
            }
        }

        /// <summary>
        /// 深度复制对象，需要`Serializable`属性
        /// </summary>
        public static T DeepClone<T>(this T original)
        {
            using (var memory = new MemoryStream())
            {
                // The Clone context lets types with serialization callbacks tell cloning apart
                // from persistence.
                var formatter = new BinaryFormatter() { Context = new StreamingContext(StreamingContextStates.Clone) };
                formatter.Serialize(memory, original);
                // Rewinds so the graph just written can be read back.
                memory.Position = 0;
                return (T)formatter.Deserialize(memory);
            }
        }

        /// <summary>
        /// 从流反序列化
        /// </summary>
        public static T DeserializeFromRaw<T>(Stream stream)
        {
            // The cast throws InvalidCastException if the stored root object is not a T.
            return (T)new BinaryFormatter().Deserialize(stream);
        }
    }
}
