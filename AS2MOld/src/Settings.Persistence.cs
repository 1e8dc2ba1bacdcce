/*
 * Keeps one shared Settings object and moves it to and from an XML file. Save writes the object as
 * it stands. Load first writes a file if none exists. It then reads the file into a temporary
 * object and copies each value into the shared instance while holding a lock on it. Code that
 * already holds that instance, or its Arm, Dosing and WorkingMode objects, therefore sees the
 * loaded values.
 */
using System.IO;
using System.Xml.Serialization;

namespace AS2MOld
{
	public sealed partial class Settings
	{
		#region Singleton

		public static Settings Instance
		{
			get { return Singleton.Instance; }
		}
		
		#endregion

		#region Public Methods

		/// <summary>
		/// Overwrites the file with this object's public fields and properties, except
		/// ExecutableFileName, which is marked XmlIgnore.
		/// </summary>
		public void Save(string fileName)
		{
			var serializer = new XmlSerializer(typeof(Settings));
			var streamWriter = new StreamWriter(fileName);

			serializer.Serialize(streamWriter, this);
			streamWriter.Close();
		}

		public void Load(string fileName)
		{
			var serializer = new XmlSerializer(typeof(Settings));
			// When the file is missing, it is created from the current values, so the read below
			// always has a file to open.
			if (!File.Exists(fileName))
				Save(fileName);

			// Locks on the shared instance so that two Load calls cannot interleave their copying.
			lock (Singleton.Instance)
			{
				var streamReader = new StreamReader(fileName);
				var settings = (Settings)serializer.Deserialize(streamReader);

				streamReader.Close();

				// Reczne kopiowanie całej struktury

				// Chyba nie ma innego wyjscia... nie da sie przypisac nowej instancji klasy Settings,
				// bo tracimy referencje powiazane z interfejsem
				Instance.AcquisitionPath = settings.AcquisitionPath;
				Instance.AMSampleCount = settings.AMSampleCount;
				Instance.ReductionPath = settings.ReductionPath;
				Instance.Result = settings.Result;

				Instance.Arm.ArmType = settings.Arm.ArmType;
				Instance.Arm.DefaultPos = settings.Arm.DefaultPos;
				Instance.Arm.VialsPerPosition = settings.Arm.VialsPerPosition;

				// The position lists are emptied and refilled rather than replaced, so the list
				// objects that the shared Arm and Dosing hold stay the same objects.
				Instance.Arm.Positions.Clear();
				settings.Arm.Positions.ForEach(Instance.Arm.Positions.Add);

				Instance.Dosing.ArmTipDelaySec = settings.Dosing.ArmTipDelaySec;
				Instance.Dosing.ArmType = settings.Dosing.ArmType;
				Instance.Dosing.DefaultPos = settings.Dosing.DefaultPos;
				Instance.Dosing.Mask = settings.Dosing.Mask;
				Instance.Dosing.PresenceReagentMessageOff = settings.Dosing.PresenceReagentMessageOff;
				Instance.Dosing.PumpType = settings.Dosing.PumpType;

				Instance.Dosing.Positions.Clear();
				settings.Dosing.Positions.ForEach(Instance.Dosing.Positions.Add);

				// This field is not in the file, so the loaded copy keeps its initializer value,
				// and this line resets the shared value to it.
				Instance.ExecutableFileName = settings.ExecutableFileName;

				Instance.WorkingMode.Enabled = settings.WorkingMode.Enabled;
				Instance.WorkingMode.PeripheryId = settings.WorkingMode.PeripheryId;
				Instance.WorkingMode.SamplerId = settings.WorkingMode.SamplerId;
			}
		}
		#endregion

		#region Fields

		/// <summary>
		/// Set only in code; XmlIgnore keeps it out of the saved file.
		/// </summary>
		[XmlIgnore]
		public string ExecutableFileName = "methodrun.exe";

		/// <summary>
		/// Ścieżka do katalogu, w którym będą zapisywane dane akwizycji
		/// </summary>
		public string AcquisitionPath { get; set; }

		public string ReductionPath { get; set; }

		public string Result { get; set; }

		public SettingsArmConfig Arm { get; set; } = new SettingsArmConfig();

		public SettingsDosing Dosing { get; set; } = new SettingsDosing();

		/// <summary>
		/// Czas próbkowania w Automation Managerze w minutach
		/// </summary>
		public int AMSampleCount { get; set; }

		public SettingsWorkingMode WorkingMode { get; set; } = new SettingsWorkingMode();

		#endregion

		#region Singleton class

		/// <summary>
		/// A nested holder whose static field creates the shared Settings the first time Instance
		/// is read.
		/// </summary>
		private class Singleton
		{
			// Explicit static constructor to tell C# compiler
			// not to mark type as beforefieldinit
			static Singleton()
			{
			}

			public static readonly Settings Instance = new Settings();
		}

		#endregion
	}
}
