using System;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Channel to communicate with device.
    /// </summary>
    public interface IPeripheralChannel
    {
        /// <summary>
        /// The event raised when data is received.
        /// </summary>
        event Action<byte[]> DataReceived;

        /// <summary>
        /// Send data.
        /// </summary>
        /// <param name="data">Data to send.</param>
        void SendData(byte[] data);

        /// <summary>
        /// Is channel is connected.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets channel name.
        /// Format:
        /// Modbus: "Modbus id 16"
        /// RS232: "Com2 115200"
        /// TCP/IP: "127.0.0.1:5150"
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Connected state changed event.
        /// </summary>
        event Action<IPeripheralChannel, bool> ConnectedStateChanged;

        /// <summary>
        /// Plugin owning the channel.
        /// </summary>
        IPeripheralPlugin Owner { get; }

        /// <summary>
        /// Reset channel.
        /// </summary>
        void Reset();
    }
}
