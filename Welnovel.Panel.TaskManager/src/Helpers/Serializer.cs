/*
 * XML string extensions built on the common primitives serializer. Clone performs a deep copy by
 * serializing to XML and reading it back, so it copies only what the serializer writes.
 */
using System;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.TaskManager.Helpers
{
    public static class Serializer
    {
        public static T FromXmlString<T>(this String source)
        {
            try
            {
                return Welnovel.Panel.Common.Primitives.Helpers.Serializer.DeserializeFromString<T>(source, null);
            }
            catch
            {
                // Any deserialization failure yields a fresh default instance instead of an
                // exception. This needs T to have a public parameterless constructor.
                return (T)Activator.CreateInstance(typeof(T));
            }
        }

        public static String ToXmlString<T>(this T source)
        {
            return Welnovel.Panel.Common.Primitives.Helpers.Serializer.SerializeToStrig(source, null);
        }

        /// <summary>
        /// Because of the fallback above, a round trip that fails returns a blank new instance
        /// rather than throwing.
        /// </summary>
        public static T Clone<T>(this T source)
        {
            return source.ToXmlString().FromXmlString<T>();
        }
    }
}
