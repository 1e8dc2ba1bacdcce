/*
 * 64-bit identify flags. Initialization waits while WaitingForRom, the top bit, is set.
 */
namespace Welnovel.Msd.Communication.Frames
{
    using System;

    [Flags]
    public enum IdentifyFlags : ulong
    {
        ElectDataInt32 = 1,
        WaitingForRom = 0x8000000000000000,
    }
}
