/*
 * Internal heater and column kinds; HeaterType codes are multiples of 0x20, with None = 0xFF.
 */
namespace Welnovel.Panel.PM2.Model
{
	internal enum HeaterType
	{
		Column = 0,
		Inlet = 0x20,
		SamplingValve = 0x40,
		Detector = 0x80,
		SwitchingValve = 0xC0,
		None = 0xFF,
	}

	internal enum ColumnType
	{
		Packed = 0,
		Capillary,
	}
}
