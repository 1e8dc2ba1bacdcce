using System;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Канал, предоставляющий версию прошивки.
    /// </summary>
    public interface IPeripheralChannelFirmwareVersionSupport : IPeripheralChannel
    {
        /// <summary>
        /// Get firmware version.
        /// </summary>
        string Version { get; }
    }
}
