/*
 * Converts objects to and from XML strings with XmlSerializer. Serialize uses the static type T,
 * not the runtime type. Deserialize returns the default of T for null or empty input and for any
 * failure, so bad XML and missing XML look the same to callers.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.AnalogTransmitter.DataProvider.Helpers
{
    public static class Serializer
    {
        // --- Public static methods ---

        public static string Serialize<T>(this T value)
        {
            XmlSerializer xml = new XmlSerializer(typeof(T));
            using (StringWriter writer = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(writer))
                {
                    xml.Serialize(xmlWriter, value);
                }
                // The string is read only after the XmlWriter is disposed, so all of its buffered
                // output has been flushed.
                return writer.ToString();
            }
        }

        public static T Deserialize<T>(this string xml)
        {
            try
            {
                if (string.IsNullOrEmpty(xml)) return default(T);

                XmlSerializer serializer = new XmlSerializer(typeof(T));

                using (StringReader reader = new StringReader(xml))
                {
                    using (XmlReader xmlReader = XmlReader.Create(reader))
                    {
                        return (T)serializer.Deserialize(xmlReader);
                    }
                }
            }
            catch
            {
                // Every exception, including a type or format mismatch, becomes the default value.
                return default(T);
            }
        }
    }
}
