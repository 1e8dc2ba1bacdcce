/*
 * Extension helpers that turn an object into an XML string with XmlSerializer and back.
 * Deserialize returns default(T) for null or empty input, and reads with CheckCharacters off so
 * that characters outside the XML character range do not stop reading.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.Chromatogram.Checkup.Process
{
	internal static class ToStringSerializer
	{
		public static string Serialize<T>(this T source)
		{
			var xml = new XmlSerializer(typeof(T));

			var sb = new System.Text.StringBuilder();
			using (var reader = new StringWriter(sb))
			{
				xml.Serialize(reader, source);
			}
			return sb.ToString();
		}

		public static T Deserialize<T>(string source)
		{
			if (string.IsNullOrEmpty(source))
				return default(T);
			using (var sr = new StringReader(source))
			using (var reader = XmlReader.Create(sr, new XmlReaderSettings { CheckCharacters = false }))
			{
				var xml = new XmlSerializer(typeof(T));
				return (T)xml.Deserialize(reader);
			}
		}
	}
}
