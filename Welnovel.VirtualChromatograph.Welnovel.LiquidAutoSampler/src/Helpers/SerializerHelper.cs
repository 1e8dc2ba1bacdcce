using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;


namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// XML and JSon выше-функции
    /// </summary>
    public static class SerializerHelper
    {
        /// <summary>
        /// XML десериализуемый из строки объект
        /// </summary>
        /// <typeparam name="T">Возвращаемый объект</typeparam>
        /// <param name="source">Строка</param>
        /// <returns>Объект</returns>
        public static T FromXmlString<T>(this string source)
        {
            try
            {
                // A new XmlSerializer is built on each call for the type T given, not the runtime
                // type.
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(new StringReader(source));
            }
            catch
            {
                // Any failure, including null or malformed input, returns a new default instance
                // rather than throwing; T needs a public parameterless constructor.
                return (T)Activator.CreateInstance(typeof(T));
            }
        }

        /// <summary>
        /// XML сериализуемый объект в строку
        /// </summary>
        /// <typeparam name="T">Сериализуемый объект</typeparam>
        /// <param name="source">Объект</param>
        /// <returns>Строка</returns>
        public static string ToXmlString<T>(this T source)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            StringWriter writer = new StringWriter();

            // Unlike the readers, serialization errors are not caught here.
            serializer.Serialize(writer, source);

            return writer.ToString();
        }


        /// <summary>
        /// JSON десериализуемый из строки объект
        /// </summary>
        /// <typeparam name="T">Возвращаемый объект</typeparam>
        /// <param name="source">Строка</param>
        /// <returns>Объект</returns>
        public static T FromJSONString<T>(this string source)
        {
            try
            {
                // Input is read as UTF-8 bytes.
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(source)))
                {
                    var ds = new DataContractJsonSerializer(typeof(T));

                    return (T)ds.ReadObject(ms);
                }
            }
            catch
            {
                // Same fallback as the XML reader: failure yields a fresh default T.
                return (T)Activator.CreateInstance(typeof(T));
            }
        }

        /// <summary>
        /// JSON сериализуемый объект в строку
        /// </summary>
        /// <typeparam name="T">Сериализуемый объект</typeparam>
        /// <param name="source">Объект</param>
        /// <returns>Строка</returns>
        public static string ToJSONString<T>(this T source)
        {
            using (var ms = new MemoryStream())
            {
                var ds = new DataContractJsonSerializer(typeof(T));

                ds.WriteObject(ms, source);

                var jsonBytes = ms.ToArray();

                // Output is the UTF-8 text of the written JSON.
                return Encoding.UTF8.GetString(jsonBytes, 0, jsonBytes.Length);
            }
        }
    }
}
