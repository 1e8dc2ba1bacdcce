/*
 * Converts objects to and from JSON, XML and binary form through files, streams, strings and
 * memory, with gzip variants for JSON and XML. Each file-name overload opens a FileStream and
 * passes it to the matching stream overload, which does the work. XML writing goes through a
 * per-type cache of serializers whose attribute overrides leave out some members. XML reading
 * either builds a plain serializer for T or reuses the shared package reader or a cached one, and
 * the two readers that accept an unknown-element callback hold a lock on their serializer for the
 * whole read. Binary reading is limited by RawBinder to the types reachable from T, and DeepClone
 * copies an object by writing and reading it in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.Chromatogram.Model.Helpers
{
    public static class Serializer
    {
        #region Json

        public static void SerializeToJSON(object obj, string fileName, params Type[] knownTypes)
        {
            // FileMode.Create truncates an existing file, and FileShare.Read lets others read it
            // while it is being written.
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                SerializeToJSON(obj, stream, knownTypes);
        }

        public static T DeserializeFromJSON<T>(string fileName, params Type[] knownTypes)
        {
            // FileShare.ReadWrite lets the file be opened even while another handle is writing to
            // it.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return DeserializeFromJSON<T>(stream, knownTypes);
        }

        public static T DeserializeFromStringJSON<T>(string json, System.Text.Encoding encoding, params Type[] knownTypes)
        {
            using (var stream = new MemoryStream(encoding.GetBytes(json)))
                return DeserializeFromJSON<T>(stream, knownTypes);
        }

        public static void SerializeToJSON(object obj, Stream stream, params Type[] knownTypes)
        {
            // The contract comes from the runtime type, so a derived object is written as its own
            // type; knownTypes lists other types that may appear inside its members.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType(), knownTypes);
            serializer.WriteObject(stream, obj);
        }

        public static T DeserializeFromJSON<T>(Stream stream, params Type[] knownTypes)
        {
            // Reading is driven by T, so the data must match T's contract; knownTypes covers
            // derived types stored inside it.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof (T), knownTypes);
            return (T) serializer.ReadObject(stream);
        }

        public static object DeserializeFromJSONType(Stream stream, Type type, params Type[] knownTypes)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(type, knownTypes);
            return serializer.ReadObject(stream);
        }

        public static void SerializeToCompressedJSON(object obj, Stream stream, params Type[] knownTypes)
        {
            // This GZipStream is created without leaveOpen, so disposing it also closes the
            // caller's stream.
            using (var compressStream = new GZipStream(stream, CompressionMode.Compress))
            using (BufferedStream bufferedStream = new BufferedStream(compressStream, 64 * 1024))
            {
                SerializeToJSON(obj, bufferedStream, knownTypes);
                // Pushes the remaining buffered bytes into the compressor while it is still open.
                bufferedStream.Flush();
            }
        }

        public static T DeserializeFromCompressedJSON<T>(Stream stream, params Type[] knownTypes)
        {
            // Disposing this stream closes the caller's stream too; the JSON is read straight from
            // the decompressed data.
            using (var compressStream = new GZipStream(stream, CompressionMode.Decompress))
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T), knownTypes);
                return (T)serializer.ReadObject(compressStream);
            }
        }

        public static void SerializeToCompressedJSON(object obj, string fileName, params Type[] knownTypes)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                SerializeToCompressedJSON(obj, stream, knownTypes);
        }

        public static T DeserializeFromCompressedJSON<T>(string fileName, params Type[] knownTypes)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return DeserializeFromCompressedJSON<T>(stream, knownTypes);
        }

        #endregion

        #region Xml

        #region Serializer

        /// <summary>
        /// Holds one XmlSerializer per type, built with attribute overrides; the framework does not
        /// reuse serializers built with overrides, so without this cache each call would generate a
        /// new serializer assembly.
        /// </summary>
        private static readonly Dictionary<Type, XmlSerializer> Serializers = new Dictionary<Type, XmlSerializer>();

        #endregion

        public static void SerializeToXml(object obj, string filename)
        {
            using (FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
                SerializeToXml(obj, stream);
        }

        private static XmlSerializer GetXmlSerializer(Type type)
        {
            // The lock makes lookup and insertion one step, so two threads cannot both build a
            // serializer for the same type.
            lock (Serializers)
            {
                XmlSerializer serializer;
                if (!Serializers.TryGetValue(type, out serializer))
                {
                    XmlAttributeOverrides overrides = new XmlAttributeOverrides();
                    XmlAttributes attributes = new XmlAttributes();
                    // XmlIgnore leaves the named members out entirely, so a Chromatogram is
                    // written without its Channels.
                    attributes.XmlIgnore = true;
                    if (type == typeof(Chromatogram))
                    {
                        attributes.XmlElements.Add(new XmlElementAttribute("Channels"));
                        overrides.Add(typeof(Chromatogram), "Channels", attributes);
                    }
                    else if (type == typeof(Channel))
                    {
                        // The same attributes object is reused for every override in this branch,
                        // so Markers and Peaks on Channel and SavedData and SavedBackupData on
                        // Samples are all ignored when a Channel is written.
                        attributes.XmlElements.Add(new XmlElementAttribute("Markers"));
                        overrides.Add(type, "Markers", attributes);

                        attributes.XmlElements.Add(new XmlElementAttribute("Peaks"));
                        overrides.Add(type, "Peaks", attributes);

                        attributes.XmlElements.Add(new XmlElementAttribute("SavedData"));
                        overrides.Add(typeof(Samples), "SavedData", attributes);

                        attributes.XmlElements.Add(new XmlElementAttribute("SavedBackupData"));
                        overrides.Add(typeof(Samples), "SavedBackupData", attributes);
                    }
                    // Any other type gets an empty set of overrides but is still cached.
                    serializer = new XmlSerializer(type, overrides);
                    Serializers[type] = serializer;
                }
                return serializer;
            }
        }

        public static void SerializeToXml(object obj, Stream stream)
        {
            // Mapping the empty prefix to the empty namespace keeps the xsi and xsd declarations
            // off the root element.
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(String.Empty, String.Empty);
            XmlSerializer serializer = GetXmlSerializer(obj.GetType());
            serializer.Serialize(stream, obj, namespaces);
        }

        /// <summary>
        /// Writes exactly as SerializeToXml does, through the cached serializer with its ignored
        /// members.
        /// </summary>
        public static void SerializeToXmlOldPackage(object obj, Stream stream)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(String.Empty, String.Empty);

            XmlSerializer serializer = GetXmlSerializer(obj.GetType());
            serializer.Serialize(stream, obj, namespaces);
        }

        public static void SerializeToCompressedXml(object obj, string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                SerializeToCompressedXml(obj, stream);
        }

        public static void SerializeToCompressedXml(object obj, Stream stream)
        {
            // Unlike the compressed JSON writer, leaveOpen is true here, so the caller's stream
            // stays usable; the inner using closes the buffer first, flushing it into the
            // compressor before the gzip stream is closed.
            using (var compressStream = new GZipStream(stream, CompressionMode.Compress, true))
            using (BufferedStream bufferedStream = new BufferedStream(compressStream, 64*1024))
                SerializeToXml(obj, bufferedStream);
        }

        public static T DeserializeFromXml<T>(string filename)
        {
            return DeserializeFromXml<T>(filename, null);
        }

        public static T DeserializeFromString<T>(string xml)
        {
            // This serializer has no overrides, so it reads every member that the XML contains.
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        public static T DeserializeFromCompressedXml<T>(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return DeserializeFromCompressedXml<T>(stream);
        }

        public static T DeserializeFromCompressedXml<T>(Stream stream, bool onlyMainChromatogram = false)
        {
            // ReadByte returns -1 on an empty stream, which fails the check; any stream whose
            // first byte is not Header yields default(T) rather than an exception.
            int header = stream.ReadByte();
            if (header == Header)
            {
                // Rewinding puts back the byte just read, so the stream must be seekable;
                // leaveOpen keeps it open for the caller.
                stream.Position = 0;
                using (var compressStream = new GZipStream(stream, CompressionMode.Decompress, true))
                    return DeserializeFromXml<T>(compressStream, onlyMainChromatogram);
            }
            return default(T);
        }

        public static T DeserializeFromXml<T>(string filename, XmlElementEventHandler onUnknown, bool onlyMainChromatogram = false)
        {
            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return DeserializeFromXml<T>(stream, onUnknown, onlyMainChromatogram);
        }

        public static T DeserializeFromXml<T>(Stream stream, bool onlyMainChromatogram = false)
        {
            return DeserializeFromXml<T>(stream, null, onlyMainChromatogram);
        }

        private static XmlSerializer _packageDeSerializer;
        public static XmlSerializer PackageDeSerializer
        {
            get
            {
                // Built on first use and then kept; it always reads a ChromatogramPackage with its
                // Chromatograms member ignored, whatever T the caller asks for.
                if (_packageDeSerializer == null)
                {
                    XmlAttributeOverrides overrides = new XmlAttributeOverrides();
                    XmlAttributes attributes = new XmlAttributes();
                    attributes.XmlIgnore = true;
                    attributes.XmlElements.Add(new XmlElementAttribute("Chromatograms"));
                    overrides.Add(typeof(ChromatogramPackage), "Chromatograms", attributes);
                    _packageDeSerializer = new XmlSerializer(typeof(ChromatogramPackage), overrides);
                }
                return _packageDeSerializer;
            }
        }

        public static T DeserializeFromXml<T>(Stream stream, XmlElementEventHandler onUnknown, bool onlyMainChromatogram = false)
        {
            var settings = new XmlReaderSettings();
            // With character checking off, characters that XML does not allow do not stop the
            // read.
            settings.CheckCharacters = false;
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                // With onlyMainChromatogram the package reader's result is cast to T, so T must be
                // ChromatogramPackage or a type it can be cast to by reference; otherwise a fresh
                // serializer for T is built.
                var serializer = onlyMainChromatogram ? PackageDeSerializer : new XmlSerializer(typeof(T));

                // The lock stops another caller from reading with the shared package reader while
                // this call's handler is attached to it.
                lock (serializer)
                {
                    List<XmlElementEventArgs> events = null;
                    // Unknown elements are only collected while reading, since the result object
                    // does not exist yet; they are replayed afterwards, and events without an
                    // element are dropped.
                    XmlElementEventHandler onUnknownHandler = new XmlElementEventHandler((sender, args) =>
                                                                      {
                                                                          if (args.Element != null)
                                                                              events.Add(args);
                                                                      });
                    // Without a callback, events stays null and the handler is never attached, so
                    // it never runs.
                    if (onUnknown != null)
                    {
                        events = new List<XmlElementEventArgs>();
                        serializer.UnknownElement -= onUnknownHandler;
                        serializer.UnknownElement += onUnknownHandler;
                    }
                    
                    try
                    {
                        T result = (T) (object) serializer.Deserialize(reader);

                        // Each collected element goes to onUnknown in document order with the
                        // finished result as sender, so the callback can apply elements the
                        // serializer had no member for.
                        if (onUnknown != null)
                            foreach (var element in events)
                                onUnknown(result, element);

                        return result;

                    }
                    finally
                    {
                        // Detaching in finally keeps a shared serializer from holding this call's
                        // handler and list after the read, even a failed one.
                        serializer.UnknownElement -= onUnknownHandler;
                    }
                }
            }
        }

        public static T DeserializeFromXmlOldPackage<T>(Stream stream, XmlElementEventHandler onUnknown)
        {
            var settings = new XmlReaderSettings();
            settings.CheckCharacters = false;
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                // Uses the same cached serializer as the writers, so ignored members are not set;
                // such an element in the input counts as unknown and, with a callback, reaches
                // onUnknown.
                var serializer = GetXmlSerializer(typeof(T));

                // The cached serializer is shared across calls, so attaching, reading and
                // detaching all happen under its lock.
                lock (serializer)
                {
                    List<XmlElementEventArgs> events = null;
                    XmlElementEventHandler onUnknownHandler = new XmlElementEventHandler((sender, args) =>
                    {
                        if (args.Element != null)
                            events.Add(args);
                    });
                    if (onUnknown != null)
                    {
                        events = new List<XmlElementEventArgs>();
                        serializer.UnknownElement += onUnknownHandler;
                    }

                    try
                    {
                        T result = (T)(object)serializer.Deserialize(reader);

                        if (onUnknown != null)
                            foreach (var element in events)
                                onUnknown(result, element);

                        return result;

                    }
                    finally
                    {
                        serializer.UnknownElement -= onUnknownHandler;
                    }
                }
            }
        }

        public static T DeserializeFromXmlOldPackage<T>(Stream stream)
        {
            return DeserializeFromXmlOldPackage<T>(stream, null);
        }
        
        #endregion

        #region Raw

        public static void SerializeToRaw(object obj, string filename)
        {
            using (FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
                SerializeToRaw(obj, stream);
        }

        public static void SerializeToRaw(object obj, Stream stream)
        {
            BinaryFormatter serializer = new BinaryFormatter();
            serializer.Serialize(stream, obj);
        }

        public static T DeserializeFromRaw<T>(string filename)
        {
            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return DeserializeFromRaw<T>(stream);
        }

        public static T DeserializeFromRaw<T>(Stream stream)
        {
            // The binder limits the types the data may name to those reachable from T; naming any
            // other type ends the read with a SerializationException.
            BinaryFormatter serializer = new BinaryFormatter { Binder = new RawBinder(typeof(T)) };
            return (T) serializer.Deserialize(stream);
        }

        /// <summary>
        /// Although it sits with the binary methods, this writes XML: the cached serializer writes
        /// into memory, and the bytes are base64-encoded.
        /// </summary>
        public static string SerializeToBase64String(this object obj)
        {
            using (var stream = new MemoryStream())
            {
                SerializeToXml(obj, stream);
                stream.Position = 0;
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public static T DeserializeFromBase64String<T>(this string value)
        {
            // Null or empty text yields default(T) without decoding.
            if (String.IsNullOrEmpty(value))
                return default(T);
            // Reading uses a plain serializer for T, so members the writer left out are absent and
            // keep the values T's constructor gives them.
            using (var stream = new MemoryStream(Convert.FromBase64String(value)))
                return Serializer.DeserializeFromXml<T>(stream, false);
        }

        #endregion

        #region Common

        public static T DeepClone<T>(this T original)
        {
            // The object must be serializable by BinaryFormatter; the using disposes the memory
            // stream once the copy has been made.
            using (var cloner = new CloneFactory(original))
                return (T)cloner.DeepClone();
        }

        private const byte Header = 0x1f;

        #endregion
    }

    /// <summary>
    /// Lets raw data name only the type it is read as, the types that its serialized fields
    /// declare and the default string comparer, which a sorted list holds in a field typed by
    /// interface; any other type is refused.
    /// </summary>
    internal class RawBinder : SerializationBinder
    {
        private readonly HashSet<Type> _types = new HashSet<Type>();

        public RawBinder(Type type)
        {
            // The set grows from the requested type through every field type that could be
            // serialized; for example, a class with one double[] field allows at least the class,
            // double[] and double.
            Add(type);
            _types.Add(Comparer<string>.Default.GetType());
        }

        private void Add(Type type)
        {
            // A type already in the set stops the recursion, so self-referencing or cyclic types
            // terminate.
            if (type == null || !_types.Add(type))
                return;
            // Arrays also allow their element type; for a plain class GetElementType gives null,
            // which the check above ignores.
            Add(type.GetElementType());
            // DeclaredOnly returns the fields of one level, so the loop walks the base types to
            // collect inherited private fields; the base types are not added themselves, and
            // [NonSerialized] fields are skipped.
            for (; type != null; type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsNotSerialized)
                        Add(field.FieldType);
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Matching uses the full type name only, so the assembly name recorded in the data
            // does not have to match.
            foreach (Type type in _types)
                if (type.FullName == typeName)
                    return type;
            throw new SerializationException("Type not allowed in raw data: " + typeName);
        }
    }

    public class CloneFactory : IDisposable
    {
        public CloneFactory(object original)
        {
            // The object is written once here; every DeepClone call rewinds and reads this same
            // snapshot, so each call returns a new, independent copy that does not see later
            // changes to the original.
            _formatter.Serialize(_stream, original);
        }

        public void Dispose()
        {
            _stream.Dispose();
        }

        private readonly MemoryStream _stream = new MemoryStream();
        /// <summary>
        /// The Clone state is passed to serialization callbacks and ISerializable types, so they
        /// can tell a copy from a write meant for storage.
        /// </summary>
        private readonly BinaryFormatter _formatter =
            new BinaryFormatter { Context = new StreamingContext(StreamingContextStates.Clone) };

        public object DeepClone()
        {
            _stream.Position = 0;
            return _formatter.Deserialize(_stream);
        }
    }
}
