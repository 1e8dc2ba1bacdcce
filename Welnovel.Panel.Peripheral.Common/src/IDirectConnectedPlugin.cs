using Welnovel.Panel.Common;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Плагин устройства, подключаемого напрямую (TCP через Moxa NPort или COM-порт), а не через анализатор.
    /// </summary>
    public interface IDirectConnectedPlugin : IPeripheralPlugin, IDevicePlugin
    {
        /// <summary>
        /// Параметры подключения по умолчанию (сериализованные <see cref="ConnectionParameters"/>).
        /// </summary>
        string DefaultConnectionParameters { get; }
    }
}
