/*
 * Device categories; each value is a distinct power of two, allowing bitwise combination.
 */
namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public enum LcDeviceClass
	{
		Pump = 1,
		Autosampler = 2,
		FractionCollector = 4,
		ColumnOven = 8,
		Reactor = 16,
		Detector = 32,
		ValveDrive = 64,
		IonSuppressor = 128,
		Degasser = 256
	}
}
