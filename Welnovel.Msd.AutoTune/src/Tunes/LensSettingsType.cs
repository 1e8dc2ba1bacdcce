/*
 * Enumerates seven lens setting kinds, numbered implicitly from zero in declaration order.
 */
namespace Welnovel.Msd.AutoTune.Tunes
{
    public enum LensSettingsType
    {
        ElectronsEnergy,
        ElectronLensVoltage,
        EmissionCurrent,
        Lens1Voltage,
        Lens2Voltage,
        Lens3Voltage,
        PrefilterOffset,
    }
}
