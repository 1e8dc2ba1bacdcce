namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс автоинкрементивного устройства.
    /// </summary>
    public interface IPeripheralAutoIncrementingDevice
    {
        /// <summary>
        /// Инкрементация свойств.
        /// </summary>
        /// <param name="old">Предыдущие свойства</param>
        /// <param name="new">Новые свойства</param>
        void Increment(IPeripheralSettings old, IPeripheralSettings @new);
    }
}
