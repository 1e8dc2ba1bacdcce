/*
 * Byte-sized DAC channel numbers. Because the members count up from Multiplier at 0, RodOffset is
 * 11.
 */
namespace Welnovel.Msd.Communication.Frames
{
    /// <summary>
    /// Available DAC channels.
    /// </summary>
    public enum DacChannel : byte
    {
        Multiplier = 0,
        ElecLens,
        ElEnergy,
        EmCurrent,
        Aux1,
        Bender,
        PrefOffset,
        Lens1,
        Lens3,
        Lens2Gate,
        CiFlow,
        RodOffset,
    }
}
