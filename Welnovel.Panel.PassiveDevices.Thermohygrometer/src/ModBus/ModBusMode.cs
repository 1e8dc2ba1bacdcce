/*
 * Selects the Modbus framing: RTU binary, ASCII text, or TCP.
 */
namespace Welnovel.Panel.PassiveDevices.Thermohygrometer.ModBus
{
    public enum ModBusMode
    {
        Rtu = 0,
        Ascii,
        Tcp
    }
}
