/*
 * Frame delimiters for Modbus ASCII: a ':' start marker and a CR LF end marker.
 */
namespace Welnovel.VirtualChromatograph.Welratra.ModBus
{
    class ModBusConsts
    {
        public const string ASCII_BEGIN_SYMBOL = ":";
        public const string ASKII_R = "\r";
        public const string ASKII_N = "\n";
        public const string ASCII_END_SYMBOL = ASKII_R + ASKII_N;
    }
}
