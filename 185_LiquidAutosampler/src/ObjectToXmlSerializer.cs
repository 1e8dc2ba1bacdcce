using System.IO;
using System.Xml.Serialization;

namespace LiquidAutosampler
{
    /// <summary>
    /// XML form of the plugin state (Settings) and of copied analyses; an unreadable string gives
    /// default(T).
    /// </summary>
    public static class ObjectToXmlSerializer
    {
        public static string ToXmlString<T>(T source)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, source);
                return writer.ToString();
            }
        }

        public static T FromXmlString<T>(string source)
        {
            if (string.IsNullOrEmpty(source)) return default(T);
            try
            {
                using (var reader = new StringReader(source))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch
            {
                return default(T);
            }
        }
    }
}
