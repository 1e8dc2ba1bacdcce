/*
 * Calibration gas choices visible to COM, with their names shown through ResourceEnumConverter.
 * None is 0, HighFlow is 1 and LowFlow is 2.
 */
namespace Welnovel.Msd.Communication.Scanning
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Helpers;

    /// <summary>
    /// Represents type of calibration gas.
    /// </summary>
    [ComVisible(true)]
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum CalibrationGas
    {
        None = 0,
        HighFlow,
        LowFlow,
    }
}
