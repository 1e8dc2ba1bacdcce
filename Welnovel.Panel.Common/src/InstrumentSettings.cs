/*
 * Keeps string settings in a dictionary and writes them as an Items element with one Item per
 * entry carrying Key and Value attributes. Reading parses that shape back into the same
 * dictionary, adding to or overwriting existing entries rather than clearing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Welnovel.Panel.Common
{
    [Serializable]
    public class InstrumentSettings : IXmlSerializable
    {
        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>();
        
		private const string KeyName = "Key";
		private const string ValueName = "Value";
		private const string ItemName = "Item";

		public string this[string key]
		{
			get
			{
			    string value;
				// A missing key returns null instead of throwing, so an absent key looks the same
				// as one stored with a null value.
				if (!_settings.TryGetValue(key, out value))
				{
					return null;
				}
				return value;
			}
			set
			{
				_settings[key] = value;
			}
		}

        public Dictionary<string, string> Settings { get { return _settings; } }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
			var innerXml = reader.ReadInnerXml();
			if (string.IsNullOrEmpty(innerXml))
			{
				return;
			}

			var xmlReader = XmlReader.Create(new StringReader(innerXml));

			// An exception during parsing ends reading and keeps the entries already stored.
			try
			{
				while (xmlReader.Read())
				{
					if (xmlReader.Name != ItemName)
					{
						continue;
					}

					var key = xmlReader.GetAttribute(KeyName);
					// Item elements without a Key attribute are skipped; a missing Value attribute
					// stores null for that key.
					if (key == null)
					{
						continue;
					}

					_settings[key] = xmlReader.GetAttribute(ValueName);
				}
			}
			catch
			{
			}
        }

        public void WriteXml(XmlWriter writer)
        {
			writer.WriteStartElement("Items");

			foreach (var kv in Settings)
			{
				writer.WriteStartElement(ItemName);
				writer.WriteAttributeString(KeyName, kv.Key);
				writer.WriteAttributeString(ValueName, kv.Value);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
        }
    }
}
