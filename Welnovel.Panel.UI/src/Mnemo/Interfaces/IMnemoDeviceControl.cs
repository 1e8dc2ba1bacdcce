namespace Welnovel.Panel.UI.Mnemo.Interfaces
{
    /// <summary>
    /// Интерфейс, описывающий физический вид устройства
    /// </summary>
    public interface IMnemoDeviceControl
    {
        /// <summary>
        /// Все коннекторы прибора
        /// </summary>
        MnemoConnector[] Connectors { get; }
    }
}
