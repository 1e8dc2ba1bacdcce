namespace Welnovel.Panel.PM2
{
	/// <summary>
	/// Packet ids with a meaning of their own in the frame header. The value is this project's
	/// own choice (the first commit does not give it); no other packet uses it.
	/// </summary>
	public enum DataId : byte
	{
		/// <summary>
		/// An answer packet carries only its id in the header, no length.
		/// </summary>
		Answer = 0xE0,
	}

	/// <summary>
	/// Index of the module whose text a versions packet (0x59) carries. Gas module 0x10 and
	/// temperature module 0x20 are the indices GasModule and TemperatureModule check; the others
	/// are this project's own choice. Detector boards answer under their physical address.
	/// </summary>
	internal static class ModuleIndex
	{
		public const byte CentrModule = 0x00;
		public const byte CentrCompilationDate = 0x01;
		public const byte LoaderModule = 0x02;
		public const byte SerialNumber = 0x03;
		public const byte AmplifierModuleSerialNumber = 0x04;
		public const byte KeyboardModule = 0x08;
		public const byte GasModule = 0x10;
		public const byte TemperatureModule = 0x20;
	}

	/// <summary>
	/// Ids of the measured-sample packets that are not tied to one sensor: the temperature
	/// module's raw data comes under its "additional data" address (AddressHelper: 47).
	/// </summary>
	internal enum SensorDataType : byte
	{
		RawTemperatureMeasurementData = 47,
	}

	/// <summary>
	/// Popup colours by message type (ARGB, as MessageHelper.PopupMessage takes them).
	/// </summary>
	internal static class Messages
	{
		internal static class MessageTypes
		{
			public const uint Error = 0xFFFF0000;
		}
	}
}
