using System;
using System.IO;
using System.IO.Ports;

namespace Welnovel.Periphery.FirmwareLoader.Client
{
    /// <summary>
    /// Settings for one connection; which fields matter depends on Type: IP and SocketPort for Tcp,
    /// the serial fields for Com, Stream for an existing stream.
    /// </summary>
    public class ConnectionData
    {
        /// <summary>
        /// Тип
        /// </summary>
        public ConnectionType Type { get; set; }

        /// <summary>
        /// IP-адрес
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// Номер порта
        /// </summary>
        public int SocketPort { get; set; }

        /// <summary>
        /// Идентификатор порта
        /// </summary>
        public string ComPortName { get; set; }

        /// <summary>
        /// Скорость
        /// </summary>
        public int BaudRate { get; set; }

        /// <summary>
        /// Четность
        /// </summary>
        public Parity Parity { get; set; }

        /// <summary>
        /// Биты
        /// </summary>
        public int DataBits { get; set; }

        /// <summary>
        /// Бит останова
        /// </summary>
        public StopBits StopBits { get; set; }

        public Handshake Handshake { get; set; }

        public Stream Stream { get; set; }

        /// <summary>
        /// Строковое представление
        /// </summary>
        public override string ToString()
        {
            // Used in log messages; an existing stream has no address and prints as an empty
            // string.
            switch (Type)
            {
                case ConnectionType.Tcp:
                    return $"{IP}:{SocketPort}";
                case ConnectionType.Com:
                    return $"{ComPortName}({BaudRate})";
                default:
                    return String.Empty;
            }
            
        }
    }
}
