/*
 * Holds the monitor's options as a single lazily created object backed by settings.xml in the
 * user's application data folder. The constructor starts from the field defaults and overrides
 * each one whose element is present in the file. It appends a missing WSConnect or
 * QueryUPSStatusTimeoutSeconds element and saves the file again. If there is no file, it writes
 * one with all the defaults. Each property setter stores its value and then rewrites the whole
 * file from the current fields.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;

namespace UPSMonitor.Models
{
	public class Settings
	{
		/// <summary>
		/// Created on the first Instance access and reused after that.
		/// </summary>
		private static Settings _settings;
		private int _delaySeconds = 60;
		private int queryUpsStatusTimeout_ = 3;

		/// <summary>
		/// All field initializers, including those declared below, run before this body, so each
		/// default is already set when the file is read.
		/// </summary>
		private Settings()
		{
			string settingsFile = EnsureSettingsFile();


			// Trying to hadle default settings
			if (File.Exists(settingsFile))
			{
				// A malformed file makes Load throw, and nothing here catches it, so the exception
				// comes out of Instance.
				XDocument loadedData = XDocument.Load(settingsFile);
				if (loadedData.Root != null)
				{
					bool IsSaveSettingsRequired = false;

					var element = loadedData.Root.Element("SendCoolModeDelaySeconds");
					if (element != null)
					{
						// Non-numeric text makes Convert.ToInt32 throw a FormatException, which is
						// not handled.
						_delaySeconds = Convert.ToInt32(element.Value);
					}

					element = loadedData.Root.Element("DefaultHost");
					if (element != null)
					{
						_defaultHost = element.Value;
					}

					element = loadedData.Root.Element("DefaultUPS");
					if (element != null)
					{
						_defaultUPS = element.Value;
					}

					element = loadedData.Root.Element("DefaultPort");
					if (element != null)
					{
						// The value must fit 0 to 65535, or the conversion throws an
						// OverflowException.
						_defaultPort = Convert.ToUInt16(element.Value);
					}

					element = loadedData.Root.Element("DefaultBufferSize");
					if (element != null)
					{
						_defaultBufferSize = Convert.ToInt32(element.Value);
					}

					element = loadedData.Root.Element("WSConnect");
					if (element != null)
					{
						wsConnect_ = element.Value;
					}
					else
					{
						// Only this element and the timeout are added back. Other missing elements
						// keep their defaults but are not written to the file.
						element = new XElement("WSConnect", wsConnect_);
						loadedData.Root.Add(element);
						IsSaveSettingsRequired = true;
					}

					element = loadedData.Root.Element("QueryUPSStatusTimeoutSeconds");
					if (element != null)
					{
						queryUpsStatusTimeout_ = Convert.ToInt32(element.Value);
					}
					else
					{
						element = new XElement("QueryUPSStatusTimeoutSeconds", queryUpsStatusTimeout_.ToString());
						loadedData.Root.Add(element);
						IsSaveSettingsRequired = true;
					}

					// The file is rewritten only when an element was added.
					if (IsSaveSettingsRequired)
					{
						loadedData.Save(settingsFile);
					}
				}
				else
				{
					loadedData.Save(settingsFile);
				}
			}
			else
			{
				SaveSettings(settingsFile);
			}
		}

		/// <summary>
		/// Builds a fresh document from the fields and overwrites the file with it, so elements
		/// this class does not know about are dropped.
		/// </summary>
		private void SaveSettings(string settingsFileName)
		{
			XDocument defaults = new XDocument(
				new XComment("UPS Monitor default settings"),
				new XElement("UPSMonitor",
					new XElement("SendCoolModeDelaySeconds", _delaySeconds.ToString()),
					new XElement("DefaultHost", _defaultHost),
					new XElement("DefaultUPS", _defaultUPS),
					new XElement("DefaultPort", _defaultPort.ToString()),
					new XElement("DefaultBufferSize", _defaultBufferSize.ToString()),
					new XElement("WSConnect", wsConnect_),
					new XElement("QueryUPSStatusTimeoutSeconds", queryUpsStatusTimeout_.ToString())
					)
				);
			defaults.Save(settingsFileName);
		}

		public static Settings Instance
		{
			get
			{
				return _settings ?? (_settings = new Settings());
			}
		}

		private static string EnsureSettingsFile()
		{
			// CreateDirectory does nothing if the folder already exists.
			string settingsDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Chromatec\UPSMonitor\";
			Directory.CreateDirectory(settingsDir);
			return settingsDir + @"settings.xml";
		}

		public int QueryUpsStatusTimeout
		{
			get { return queryUpsStatusTimeout_; }
			set
			{
				queryUpsStatusTimeout_ = value;
				// Every assignment rewrites the file at once, even when the value has not changed.
				SaveSettings(EnsureSettingsFile());
			}
		}

		public int DelaySeconds
		{
			get { return _delaySeconds; }
			set
			{
				_delaySeconds = value;
				SaveSettings(EnsureSettingsFile());
			}
		}

		private string _defaultHost = "localhost";
		public string DefaultHost
		{
			get { return _defaultHost; }
			set
			{
				_defaultHost = value;
				SaveSettings(EnsureSettingsFile());
			}
		}
		private int _defaultBufferSize = 1024;
		private ushort _defaultPort = 3493;
		private string _defaultUPS = "dummy";
		private string wsConnect_ = "ws://127.0.0.1:8086";

		/// <summary>
		/// There is no setter, so this value can only be changed by editing the file.
		/// </summary>
		public string WSConnect => wsConnect_;

		public int DefaultBufferSize
		{
			get { return _defaultBufferSize; }
			set
			{
				_defaultBufferSize = value;
				SaveSettings(EnsureSettingsFile());
			}
		}

		public ushort DefaultPort
		{
			get { return _defaultPort; }
			set
			{
				_defaultPort = value;
				SaveSettings(EnsureSettingsFile());
			}
		}

		public string DefaultUps
		{
			get { return _defaultUPS; }
			set
			{
				_defaultUPS = value;
				SaveSettings(EnsureSettingsFile());
			}
		}
	}
}
