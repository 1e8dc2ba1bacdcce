namespace Welnovel.Msd.Communication
{
    using System;

    /// <summary>
    /// Represents configuration flags of instrument.
    /// </summary>
    [Flags]
    public enum FlashFlags : byte
    {
        None = 0,

        /// <summary>
        /// Represents that multiplier has limit 3000V.
        /// </summary>
        Multiplier3000V = 0x01
    }
}
