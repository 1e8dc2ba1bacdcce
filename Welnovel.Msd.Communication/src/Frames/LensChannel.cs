namespace Welnovel.Msd.Communication.Frames
{
    /// <summary>
    /// Available LENS channels.
    /// </summary>
    public enum LensChannel : byte
    {
        /// <summary>
        /// The order differs from DacChannel, so the two are not interchangeable.
        /// </summary>
        ElecLens = 0,
        Lens1,
        Lens2Gate,
        Lens3,
        PrefOffset,
        ElEnergy,
    }
}
