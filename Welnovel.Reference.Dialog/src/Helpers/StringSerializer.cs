/*
 * Converts objects to and from XML strings with XmlSerializer.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Welnovel.Reference.Dialog.Helpers
{
    public static class StringSerializer
    {
        public static T Deserialize<T>(string source)
        {
            // Empty input and any failure while reading both give default(T), so callers cannot
            // tell bad XML from no data.
            if (string.IsNullOrEmpty(source))
                return default(T);
            var xmlSerializer = new XmlSerializer(typeof(T));
            try
            {
                using (var reader = new StringReader(source))
                    return (T) xmlSerializer.Deserialize(reader);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static string Serialize<T>(T source)
        {
            // Unlike Deserialize, errors here reach the caller.
            var xmlSerializer = new XmlSerializer(typeof(T));
            var sb = new StringBuilder();

            using (var textWriter = new StringWriter(sb))
                xmlSerializer.Serialize(textWriter, source);

            return sb.ToString();
        }
    }
}
