/*
 * Extension methods that turn an object into XML text with XmlSerializer and back, used to persist
 * provider settings as a string.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.SpecialCalc
{
    public static class Serializer
    {
        /// <summary>
        /// Writing through an XmlWriter over a StringWriter yields a declaration with utf-16
        /// encoding. Serialization errors propagate to the caller.
        /// </summary>
        public static string Serialize<T>(this T value)
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            using (StringWriter o = new StringWriter())
            {
                using (XmlWriter w = XmlWriter.Create(o))
                {
                    ser.Serialize(w, value);
                }
                return o.ToString();
            }
        }
         
        /// <summary>
        /// Null or empty text, and any failure while reading or casting, return default(T), so
        /// callers cannot tell bad XML from no XML.
        /// </summary>
        public static T Deserialize<T>(this string xml)
        {
            try
            {
                if (string.IsNullOrEmpty(xml))
                    return default(T);
                XmlSerializer ser = new XmlSerializer(typeof(T));
                using (StringReader str = new StringReader(xml))
                {
                    using (var rd = XmlReader.Create(str))
                        return (T)ser.Deserialize(rd);
                }
            }
            catch
            {
                return default(T);
            }
        }
    }
}
