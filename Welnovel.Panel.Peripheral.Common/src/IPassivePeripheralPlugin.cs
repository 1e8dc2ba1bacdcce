namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Плагин пассивного (виртуального) устройства: устройство создаётся без канала связи, только с мастером.
    /// </summary>
    public interface IPassivePeripheralPlugin : IPeripheralPlugin
    {
    }
}
