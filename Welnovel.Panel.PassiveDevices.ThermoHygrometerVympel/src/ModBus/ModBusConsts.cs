/*
 * Framing strings for Modbus ASCII frames: a leading colon, and carriage return plus line feed
 * closing the frame.
 */
namespace Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel.ModBus
{
    internal class ModBusConsts
    {
        public const string ASCII_BEGIN_SYMBOL = ":";
        public const string ASKII_R = "\r";
        public const string ASKII_N = "\n";
        public const string ASCII_END_SYMBOL = "\r\n";
    }
}
