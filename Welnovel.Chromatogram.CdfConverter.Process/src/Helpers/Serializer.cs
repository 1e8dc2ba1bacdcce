/*
 * Extension methods that turn any object into XML text and back with XmlSerializer.
 * Deserialization gives a new default instance instead of failing.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Welnovel.Chromatogram.CdfConverter.Process.Helpers
{
    static class Serializer
    {
        /// <summary>
        ///     序列化
        /// </summary>
        /// <param name="source"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static string Serialize<T>(this T source)
        {
            // The StringWriter is disposed before the text is read. The result is the full XML
            // document text for typeof(T), the static type and not the runtime type.
            var serializer = new XmlSerializer(typeof(T));
            var stringBuilder = new StringBuilder();
            using (var writer = new StringWriter(stringBuilder))
            {
                serializer.Serialize(writer, source);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        ///     反序列化
        /// </summary>
        /// <param name="source"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T Deserialize<T>(this string source)
        {
            // Null or empty text gives a new instance from Activator, so T needs a public
            // parameterless constructor.
            if (string.IsNullOrEmpty(source))
            {
                return Activator.CreateInstance<T>();
            }
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                using (var reader = new StringReader(source))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
            catch
            {
                // Any deserialization exception is swallowed and becomes a fresh default instance,
                // so callers cannot tell malformed XML from empty input.
                return Activator.CreateInstance<T>();
            }
        }
    }
}
