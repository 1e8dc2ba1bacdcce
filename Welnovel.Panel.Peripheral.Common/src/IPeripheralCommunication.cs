namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Взаимодействие с устройством.
    /// </summary>
    public interface IPeripheralCommunication
    {
        /// <summary>
        /// Канал взаимодействия с устройством.
        /// </summary>
        IPeripheralChannel Channel { get; }

        /// <summary>
        /// Основной интерфейс анализатора.
        /// </summary>
        IPeripheralMaster Master { get; }
    }
}
