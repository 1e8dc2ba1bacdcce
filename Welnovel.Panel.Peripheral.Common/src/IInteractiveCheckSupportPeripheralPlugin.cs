using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс, поддерживаюший проверку наличие устройства по запросу. 
    /// </summary>
    public interface IInteractiveCheckSupportPeripheralPlugin : IPeripheralPlugin, IPluginInfo, IPluginMetadata
    {
        /// <summary>
        /// Запрос с информацией для подключения.
        /// </summary>
        /// <param name="connectionInfo">Информация для подключения.</param>
        /// <returns>Запрос.</returns>
        byte[] GetRequest(string connectionInfo);
    }
}
