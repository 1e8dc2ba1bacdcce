/*
 * 16-bit negative-acknowledge codes numbered 1 to 5, covering flash and version failures.
 */
namespace Welnovel.Msd.Communication.Frames
{
    internal enum NackError : ushort
    {
        FlashLength = 0x0001,
        Version = 0x0002,
        FlashChecksum = 0x0003,
        FlashVerification = 0x0004,
        FlashChecksumVerification = 0x0005,
    }
}
