namespace Welnovel.Periphery.FirmwareLoader.Client
{
    /// <summary>
    /// Тип подключения
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// TCP подключение
        /// </summary>
        Tcp,
        /// <summary>
        /// Com подключение
        /// </summary>
        Com,


        /// <summary>
        /// Существующий Stream
        /// </summary>
        ExistedConnectionStream,
    }
}
