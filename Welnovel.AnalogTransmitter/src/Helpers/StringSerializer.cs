/*
 * Round-trips value types to and from XML strings with XmlSerializer; the struct constraint limits
 * both methods to value types.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.AnalogTransmitter.Helpers
{
    public static class StringSerializer
    {
      
        public static String Serialize<T>(this T value) where T : struct
        {
            var serializer = new XmlSerializer(typeof(T));

            using (var stringWriter = new StringWriter())
            {
                // The XmlWriter is disposed before the StringWriter is read, so its output is
                // flushed into the string.
                using (var writer = XmlWriter.Create(stringWriter))
                {
                    serializer.Serialize(writer, value);
                }
                // The XML declaration names utf-16, the encoding that StringWriter reports.
                return stringWriter.ToString();
            }
        }

        public static T Deserialize<T>(this String xml) where T : struct
        {
            // Null or empty input returns default(T) instead of throwing; malformed XML still
            // throws from Deserialize.
            if(String.IsNullOrEmpty(xml))       
                return default(T);
            
            var serializer = new XmlSerializer(typeof(T));
            
            using (var stringReader = new StringReader(xml))
            {
                using (var reader = XmlReader.Create(stringReader))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
        }

    }
}
