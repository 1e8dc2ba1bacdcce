using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

namespace GasCalculator2
{
	/// <summary>
	/// Represents an XML serializer.
	/// </summary>
	public static class Serializer
	{
		/// <summary>
		/// Serializes object to XML file.
		/// </summary>
		/// <param name="obj">Obj.</param>
		/// <param name="filename">Filename.</param>
		public static void SerializeToXml(object obj, string filename)
		{
			// FileMode.Create truncates any existing file. FileShare.Read lets other readers open
			// it during the write.
			using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				SerializeToXml(obj, stream);
			}
		}
		
		/// <summary>
		/// Serializes object to the specified stream.
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="stream">Stream.</param>
		public static void SerializeToXml(object obj, Stream stream)
		{
			var namespaces = new XmlSerializerNamespaces();
			// Registering an empty prefix and namespace keeps the serializer from adding the xsi
			// and xsd namespace declarations to the root.
			namespaces.Add(string.Empty, string.Empty);
			
			var ser = new XmlSerializer(obj.GetType());
			ser.Serialize(stream, obj, namespaces);
		}
		
		/// <summary>
		/// Deserializes object from XML file.
		/// </summary>
		/// <returns>Deserializes object.</returns>
		/// <param name="filename">Filename.</param>
		/// <typeparam name="T">Serialized object type.</typeparam>
		public static T DeserializeFromXml<T>(string filename)
		{
			return DeserializeFromXml<T>(filename, null);
		}
		
		/// <summary>
		/// Deserializes object from XML file.
		/// </summary>
		/// <returns>Deserializes object.</returns>
		/// <param name="filename">Filename.</param>
		/// <param name="onUnknown">On unknown.</param>
		/// <typeparam name="T">Serialized object type.</typeparam>
		public static T DeserializeFromXml<T>(string filename, XmlElementEventHandler onUnknown)
		{
			// FileShare.ReadWrite allows opening a file that another process still holds open for
			// writing.
			using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				return DeserializeFromXml<T>(stream, onUnknown);
			}
		}
		
		/// <summary>
		/// Deserializes object from XML stream.
		/// </summary>
		/// <returns>Deserializes object.</returns>
		/// <param name="stream">Stream.</param>
		/// <typeparam name="T">Serialized object type.</typeparam>
		public static T DeserializeFromXml<T>(Stream stream)
		{
			return DeserializeFromXml<T>(stream, null);
		}
		
		/// <summary>
		/// Deserializes object from XML stream.
		/// </summary>
		/// <returns>Deserializes object.</returns>
		/// <param name="stream">Stream.</param>
		/// <param name="onUnknown">On unknown.</param>
		/// <typeparam name="T">Serialized object type.</typeparam>
		public static T DeserializeFromXml<T>(Stream stream, XmlElementEventHandler onUnknown)
		{
			// With CheckCharacters off, characters invalid in XML are passed through and do not
			// cause an exception.
			using (var xmlReader =
                XmlReader.Create(stream, new XmlReaderSettings { CheckCharacters = false }))
			{
				var serializer = new XmlSerializer(typeof(T));
				List<XmlElementEventArgs> events = null;
				
				if (onUnknown != null)
				{
					events = new List<XmlElementEventArgs>();
					// Unknown elements are only collected here. The callback runs after
					// deserialization finishes, so it receives the completed result. Events with a
					// null Element are skipped.
					serializer.UnknownElement += (sender, args) =>
					{
						if (args.Element != null)
							events.Add(args);
					};
				}
				
				var result = ((T)serializer.Deserialize(xmlReader));
				
				if (onUnknown != null)
				{
					foreach (var e in events)
						onUnknown(result, e);
				}
				
				return result;
			}
		}
		
		/// <summary>
		/// Reads an object instance from XML string.
		/// </summary>
		/// <returns>Serialized object.</returns>
		/// <param name="source">XML string.</param>
		/// <typeparam name="T">Serialized object type.</typeparam>
		public static T DeserializeFromString<T>(string source)
		{
			// Null or empty input returns default(T), which is null for reference types such as
			// the lists.
			if (string.IsNullOrEmpty(source))
				return default(T);
			
			using (var reader = new StringReader(source))
			{
				using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { CheckCharacters = false }))
				{
					var serializer = new XmlSerializer(typeof(T));
					return (T)serializer.Deserialize(xmlReader);
				}
			}
		}
		
		/// <summary>
		/// Serializes object to the binary file.
		/// </summary>
		/// <param name="obj">Object to serialize.</param>
		/// <param name="filename">File name.</param>
		public static void SerializeToRaw(object obj, string filename)
		{
			using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				SerializeToRaw(obj, stream);
			}
		}
		
		/// <summary>
		/// Serializes object to the specified stream.
		/// </summary>
		/// <param name="obj">Object to serialize.</param>
		/// <param name="stream">Destination stream.</param>
		public static void SerializeToRaw(object obj, Stream stream)
		{
			new BinaryFormatter().Serialize(stream, obj);
		}
		
		/// <summary>
		/// Reads an object instance from the binary file.
		/// </summary>
		/// <typeparam name="T">Type of object to deserialize</typeparam>
		/// <param name="filename">File name.</param>
		/// <returns>Deserialized object.</returns>
		public static T DeserializeFromRaw<T>(string filename)
		{
			using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				return DeserializeFromRaw<T>(stream);
			}
		}
		
		/// <summary>
		/// Deserializes object from the specified stream.
		/// </summary>
		/// <typeparam name="T">Type of object to deserialize</typeparam>
		/// <param name="stream">Stream to deserialize object from.</param>
      	/// <returns>Deserialized object.</returns>
		public static T DeserializeFromRaw<T>(Stream stream)
		{
			return (T)new BinaryFormatter { Binder = new RawBinder(typeof(T)) }.Deserialize(stream);
		}
		
		/// <summary>
		/// Clones object.
		/// </summary>
		/// <param name="original">Source object.</param>
		/// <typeparam name="T">Type of object to clone.</typeparam>
		/// <returns>Clone of original object.</returns>
		public static T DeepClone<T>(this T original)
		{
			using (var stream = new MemoryStream())
			{
				// The Clone context lets ISerializable types know the data goes to a copy. Every
				// object in the graph must be serializable, or Serialize throws.
				var formatter = new BinaryFormatter { Context = new StreamingContext(StreamingContextStates.Clone) };
				
				formatter.Serialize(stream, original);
				// The stream is rewound so that deserialization reads from the first written byte.
				stream.Position = 0;
				
				return (T)formatter.Deserialize(stream);
			}
		}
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
			if (type == null || !_types.Add(type))
				return;
			Add(type.GetElementType());
			for (; type != null; type = type.BaseType)
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!field.IsNotSerialized)
						Add(field.FieldType);
		}
		
		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (Type type in _types)
				if (type.FullName == typeName)
					return type;
			throw new SerializationException("Type not allowed in raw data: " + typeName);
		}
	}
}
