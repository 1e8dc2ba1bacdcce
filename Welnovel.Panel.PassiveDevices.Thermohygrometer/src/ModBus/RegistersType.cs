namespace Welnovel.Panel.PassiveDevices.Thermohygrometer.ModBus
{
    /// <summary>
    /// Holding registers use function code 3 and input registers use function code 4.
    /// </summary>
    public enum RegistersType
    {
        /// <summary>
        /// Holding Registers (4x)
        /// </summary>
        Holding = 0,
        /// <summary>
        /// Input Registers (3x)
        /// </summary>
        Input = 1
    }
}
