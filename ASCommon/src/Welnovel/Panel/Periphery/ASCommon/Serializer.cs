/*
 * Converts objects to and from XML, BinaryFormatter bytes and Base64 text, and flattens the
 * properties of methods and vials into a string-keyed dictionary and back. Each file overload
 * opens a FileStream and hands it to the matching stream overload; Base64 wraps the XML form, and
 * DeepClone round-trips through binary in memory. XMLHelper's save and load methods pass an object
 * and a "Method#n" or "Vial#n" prefix to ParseObject, which walks properties by reflection and
 * keys values by dotted paths. Save and load run the same walk, so a dictionary filled under one
 * prefix is restored by loading with that prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.ComponentModel;
using System.Reflection;
using System.Collections;
using System.Windows.Controls;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public static class Serializer
    {
        public static void SerializeToXml(object obj, string filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Create,
                FileAccess.Write, FileShare.Read))
            {
                SerializeToXml(obj, fs);
            }
        }

        public static void SerializeToXml(object obj, Stream stream)
        {
            var ns = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops XmlSerializer from adding the
            // default xsi and xsd declarations to the root element.
            ns.Add(string.Empty, string.Empty);
            new XmlSerializer(obj.GetType()).Serialize(stream, obj, ns);

        }

        public static T DeserializeFromXml<T>(string filename)
        {
            return DeserializeFromXml<T>(filename, null);
        }

        public static T DeserializeFromXml<T>(string filename, XmlElementEventHandler onUnknown)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open,
                FileAccess.Read, FileShare.ReadWrite))
            {
                return DeserializeFromXml<T>(fs, onUnknown);
            }
        }

        public static T DeserializeFromXml<T>(Stream stream)
        {
            return DeserializeFromXml<T>(stream, null);
        }

        public static T DeserializeFromXml<T>(Stream stream, XmlElementEventHandler onUnknown)
        {
            // With CheckCharacters off, the reader does not reject characters outside the XML
            // character range.
            using (XmlReader xmlReader = XmlReader.Create(stream, new XmlReaderSettings
            {
                CheckCharacters = false
            }))
            {
                var serializer = new XmlSerializer(typeof(T));

                // Unknown elements are only collected when a handler is supplied, and the handler
                // runs after deserialization, so it receives the finished object as its first
                // argument.
                var unknownElementEventList = onUnknown != null
                                                  ? new List<XmlElementEventArgs>()
                                                  : null;

                if (unknownElementEventList != null)
                {
                    serializer.UnknownElement += (sender, args) =>
                    {
                        if (args.Element != null)
                        {
                            unknownElementEventList.Add(args);
                        }
                    };
                }

                var result = (T)serializer.Deserialize(xmlReader);

                if (unknownElementEventList != null)
                {
                    foreach (var eventArgse in unknownElementEventList)
                    {
                        onUnknown(result, eventArgse);
                    }
                }

                return result;
            }
        }

        public static void SerializeToRaw(object obj, string filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Create,
                FileAccess.Write, FileShare.Read))
            {
                SerializeToRaw(obj, fs);
            }
        }

        public static void SerializeToRaw(object obj, Stream stream)
        {
            new BinaryFormatter().Serialize(stream, obj);
        }

        public static T DeserializeFromRaw<T>(string filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open,
                FileAccess.Read, FileShare.ReadWrite))
            {
                return DeserializeFromRaw<T>(fs);
            }
        }

        public static T DeserializeFromRaw<T>(Stream stream)
        {
            return (T)new BinaryFormatter().Deserialize(stream);

        }

        public static string SerializeToBase64String(object obj)
        {
            using (var ss = new MemoryStream())
            {
                SerializeToXml(obj, ss);
                ss.Position = 0;
                return Convert.ToBase64String(ss.ToArray());
            }
        }

        public static T DeserializeFromBase64String<T>(string value)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(value)))
            {
                return DeserializeFromXml<T>(stream);
            }
        }

        public static T DeepClone<T>(this T original)
        {
            using (var stream = new MemoryStream())
            {
                // The Clone streaming context lets serializable types see that they are being
                // copied rather than persisted; every object reachable from original must be
                // serializable or Serialize throws.
                var formatter = new BinaryFormatter { Context = new StreamingContext(StreamingContextStates.Clone) };
                formatter.Serialize(stream, original);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }


    public static class XMLHelper
    {
        public const string Guid = "Guid";
        public const string MethodsCount = "MethodsCount";
        public const string VialsCount = "VialsCount";
        public const string MethodId = "MethodId";
        public const string SamplingType = "SamplingType";
        public const string Syringe = "Syringe";
        public const string ChannelStart = "ChannelStart";


        /// <summary>
        /// The key depends only on number, so number 2 gives "Method#2" whatever method is passed.
        /// </summary>
        public static string GetMethodPrefix<T>(ASMethod<T> method, int number) where T : ASStage
        {
            return "Method#" + number;
        }

        public const string DefaultObjectPrefix = "[{0}] ";


        public static void SaveMethod<T>(ASMethod<T> method, int number, Dictionary<string, object> dic) where T : ASStage
        {
            // The id is keyed without a dot ("Method#2MethodId"), while properties use dotted
            // paths such as "Method#2.Name", so the two never collide.
            dic[GetMethodPrefix(method, number) + MethodId] = method.Id;

            ParseObject(method, GetMethodPrefix(method, number), dic, true);

        }

        /// <summary>
        /// The id key must be present, because the dictionary indexer throws when it is missing;
        /// missing property keys are simply skipped.
        /// </summary>
        public static void LoadMethod<T>(ASMethod<T> method, int number, Dictionary<string, object> dic) where T : ASStage
        {
            method.IsLoading = true;
            method.SetId(Convert.ToString(dic[GetMethodPrefix(method, number) + MethodId]));
            ParseObject(method, GetMethodPrefix(method, number), dic, false);
            method.IsLoading = false;
        }

        private static string GetVialPrefix(int number)
        {
            return "Vial#" + number;
        }

        public static void SaveVial(ASVial vial, int number, Dictionary<string, object> dic)
        {
            ParseObject(vial, GetVialPrefix(number), dic, true);


        }

        public static void LoadVial(ASVial vial, int number, Dictionary<string, object> dic)
        {
            vial.IsLoading = true;

            ParseObject(vial, GetVialPrefix(number), dic, false);
            vial.IsLoading = false;
        }

        public static string[] AllowedTypes = new[]
        {
            "System.Int32", "System.UInt32", "System.Enum", "System.Byte",
            "System.Int16", "System.UInt16", "System.Int64", "System.UInt64",
            "System.Single", "System.Double", "System.Boolean", "System.String",
        };

        private static void ParseObject(object value, string prefix, Dictionary<string, object> dic, bool save)
        {
            // Collections, and any nested object that is a collection, are skipped whole, so
            // list-typed properties are never saved or restored.
            if(value is IEnumerable)
            {
                return;
            }
            if(value == null)
            {
                return;
            }
            foreach (var prop in value.GetType().GetProperties())
            {
                var prop1 = prop;
                var attr = prop1.GetCustomAttributes(typeof(BrowsableAttribute), true);
                // Properties marked Browsable(false), such as VialNumber and CurrentPosition in
                // ASMethodVialEx, are left out of both save and load.
                if (attr.Any() && !((BrowsableAttribute)attr.First()).Browsable)
                {
                    continue;
                }
                if (prop1.Name == "Dispatcher")
                {
                    continue;
                }
                if (prop1.PropertyType.FullName == "System.Windows.DependencyObjectType")
                {
                    continue;
                }
                // A type that is not allowed is tested by its base type, so an enum such as ASType
                // is stored as a value because its base type is System.Enum. A type whose base
                // type is null, such as object or an interface, also falls through and is stored
                // directly.
                if (!AllowedTypes.Contains(prop1.PropertyType.FullName))
                {
                    Type type = prop1.PropertyType.BaseType;
                    if(type != null && !AllowedTypes.Contains(type.FullName))
                    {
                        // A nested object extends the path, so property Syringe of "Vial#3" is
                        // stored as "Vial#3.Syringe.X". On load, the object the getter returns is
                        // filled in place; if that object is null, nothing beneath it is loaded.
                        ParseObject(prop1.GetValue(value, null), string.Format("{0}.{1}", prefix, prop1.Name), dic, save);
                        continue;
                    }
                }
                // Read-only and write-only properties are passed over, so only values that can
                // round-trip are kept.
                if (prop.CanRead && prop.CanWrite && prop1.DeclaringType != null)
                {
                    string path = string.Format("{0}.{1}", prefix, prop1.Name);
                    if (save)
                    {
                        dic[path] = prop1.GetValue(value, null);
                    }
                    else
                    {
                        object storedValue;
                        if(dic.TryGetValue(path, out storedValue))
                        {
                            // The stored object is assigned as it is, so its runtime type must fit
                            // the property or SetValue throws.
                            prop1.SetValue(value, storedValue, null);
                        }
                    }
                }
            }

        }


    }
}
