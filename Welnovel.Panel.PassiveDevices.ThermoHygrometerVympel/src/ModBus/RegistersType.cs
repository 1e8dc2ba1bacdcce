/*
 * The two Modbus 16-bit register tables: read-write holding registers and read-only input
 * registers.
 */
namespace Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel.ModBus
{
    public enum RegistersType
    {
        Holding,
        Input,
    }
}
