/*
 * Unit returned by ICheckupSettings.PressureUnits, where KPa is 0 and mmHg is 1.
 */
namespace Welnovel.Chromatogram.Checkup.Process
{
	using System.ComponentModel;

    [TypeConverter(typeof(Helpers.ResourceEnumConverter))]
    public enum PressureUnits
    {
        KPa,
        mmHg
    }
}
