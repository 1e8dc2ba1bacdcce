/*
 * Modbus transport variants: RTU binary frames, ASCII text frames and TCP.
 */
namespace Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel.ModBus
{
    public enum ModBusMode
    {
        Rtu,
        Ascii,
        Tcp,
    }
}
