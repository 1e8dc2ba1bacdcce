/*
 * All overloads lead to GetSerializer(Type, Type[]), which builds a string key from the type names
 * and keeps one serializer per key for the life of the process.
 */
using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    /// <summary>
    /// Caches XmlSerializer instances by the serialized type and its extra types.
    /// </summary>
    public static class XmlSerializerCache
    {
        private static readonly ConcurrentDictionary<string, XmlSerializer> Cache
          = new ConcurrentDictionary<string, XmlSerializer>();

        public static XmlSerializer GetSerializer<T>()
        {
            return GetSerializer<T>(null);
        }
        public static XmlSerializer GetSerializer<T>(Type[] extraTypes)
        {
            return GetSerializer(typeof(T), extraTypes);
        }
        public static XmlSerializer GetSerializer(Type mainTypeForSerialization)
        {
            return GetSerializer(mainTypeForSerialization, null);
        }
        public static XmlSerializer GetSerializer(Type mainTypeForSerialization, Type[] extraTypes)
        {
            // For type A.B with extra type C.D, the key is "A.B-C.D". The order of extra types
            // changes the key, and null and empty extra arrays both give "A.B", so whichever
            // serializer is created first serves both.
            string fullName = (mainTypeForSerialization.FullName ?? "");

            if (extraTypes != null)
            {
                foreach (var type in extraTypes)
                {
                    fullName += "-" + type.FullName;
                }
            }

            // When first calls race, GetOrAdd may build more than one serializer, but it stores
            // only one, and that one is returned to all callers.
            return Cache.GetOrAdd(fullName,
                s => extraTypes == null
                  ? new XmlSerializer(mainTypeForSerialization)
                  : new XmlSerializer(mainTypeForSerialization, extraTypes));
        }
    }

}
