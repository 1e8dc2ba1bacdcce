/*
 * Constant control bytes for framing: the begin and end markers, an escape byte and a mask.
 */
namespace Welnovel.Msd.Communication.Connections
{
    internal static class ControlByte
    {
        public const byte Begin = 0xC0;
        public const byte End = 0xC1;
        public const byte Escape = 0x7D;
        public const byte Mask = 0x20;
    }
}
