using System;
using System.Net.Sockets;
using Welnovel.Panel.Common;

// ReSharper disable once CheckNamespace
namespace Welnovel.Panel.SimplePM3
{
    /// <summary>
    /// Представляет класс с типами кадров поиска устройств
    /// </summary>
    internal class SearchBundle
    {
        /// <summary>
        /// Получить или установить сетевой клиент
        /// </summary>
        public UdpClient Client { get; set; }

        /// <summary>
        /// Получить или установить действие, выполняемое при обнаружении устройств соответствующего типа
        /// </summary>
        public Action<ConnectionParameters> FindedAction { get; set; }

        /// <summary>
        /// Получить или установить тип кадра устройг
        /// </summary>
        public DeviceType DeviceFilter { get; set; }
    }
}
