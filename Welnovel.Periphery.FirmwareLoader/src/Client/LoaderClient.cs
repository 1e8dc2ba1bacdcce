/*
 * Talks to a firmware-loading device over a serial port, a TCP socket or a caller-supplied stream,
 * all reduced to one stream wrapped by a BinaryReader and a BinaryWriter. Connect must succeed
 * before Write or ReadResponse, which use those wrappers; Disconnect closes the port or socket
 * chosen by the last successful Connect. ReadResponse pulls bytes one at a time through CheckByte.
 * CheckByte either returns a one-byte reply at once or gathers text up to a carriage return.
 * ResponseStringToType then maps that text to a ResponseType, storing unrecognised lines as
 * DeviceName.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Periphery.FirmwareLoader.Properties;
using Welnovel.Periphery.FirmwareLoader.Services;

namespace Welnovel.Periphery.FirmwareLoader.Client
{
    public class LoaderClient : ILoaderClient
    {
        private readonly ILoadingLogService _logService;
        /// <summary>
        /// Set only after a successful Connect, so Disconnect acts on the last link that actually
        /// opened.
        /// </summary>
        private ConnectionType _type;
        private SerialPort _comPort;
        private TcpClient _tcpClient;
        /// <summary>
        /// Reader and writer wrap the same stream, set by SetReaderWriter; both stay null until
        /// Connect gets that far.
        /// </summary>
        private BinaryReader _reader;
        private BinaryWriter _writer;

        public ResponseType Response { get; set; }
        public string DeviceName { get; set; }

        public LoaderClient(ILoadingLogService logService)
        {
            _logService = logService;
        }

        /// <summary>
        /// Подключение к устройству
        /// </summary>
        /// <param name="data">Данные подключения</param>
        /// <returns>true - успешно, false - ошибка</returns>
        public bool Connect(ConnectionData data)
        {
            try
            {
                switch (data.Type)
                {
                    case ConnectionType.Com:
                        _comPort = new SerialPort(data.ComPortName, data.BaudRate, data.Parity, data.DataBits, data.StopBits);
                        _comPort.Open();
                        SetReaderWriter(_comPort.BaseStream);
                        break;
                    case ConnectionType.Tcp:
                        _tcpClient = new TcpClient();
                        // Up to five attempts: the counter rises before each Connect call, and a
                        // failed attempt is only logged so the loop retries at once with no delay.
                        int reconnect = 0;
                        while (!_tcpClient.Connected && reconnect < 5)
                        {
                            try
                            {
                                reconnect++;
                                _tcpClient.Connect(data.IP, data.SocketPort);
                            }
                            catch (Exception e)
                            {
                                _logService.WriteLog("Warn", "Не удалось подключиться к устройству, переподключение, " + e.Message);
                            }
                            if (_tcpClient.Connected)
                                break;
                        }
                        // If all five attempts failed, GetStream throws on the unconnected client,
                        // and the outer catch logs the error and returns false.
                        SetReaderWriter(_tcpClient.GetStream());
                        break;
                    case ConnectionType.ExistedConnectionStream:
                        // The caller's stream is used as is; nothing is opened here.
                        SetReaderWriter(data.Stream);
                        break;
                }
                _logService.WriteLog("Info", string.Format(Resource.FirmwareLoader_УстройсвоПодключено, data));
            }
            catch (Exception e)
            {
                _logService.WriteLog("Error", string.Format(Resource.FirmwareLoader_ОшибкаПодключения, data, e.Message));
                return false;
            }
            _type = data.Type;
            return true;
        }

        /// <summary>
        /// Отключение от устройства
        /// </summary>
        public void Disconnect()
        {
            switch (_type)
            {
                case ConnectionType.Tcp:
                    _tcpClient?.Close();
                    break;
                case ConnectionType.Com:
                    _comPort?.Close();
                    break;
            }
        }

        /// <summary>
        /// Чтение ответа от устройства
        /// </summary>
        /// <returns>тип ответа</returns>
        public ResponseType ReadResponse()
        {
            Response = ResponseType.Empty;
            ResponseType result = ResponseType.Empty;
            // Response text is local, so partial text never carries over between calls.
            string response = string.Empty;
            // Keeps reading until CheckByte reports anything other than Empty.
            while (result == ResponseType.Empty)
            {
                try
                {
                    result = CheckByte(_reader.ReadByte(), ref response);
                }
                catch (Exception)
                {
                    // Any read failure, including the 5000 ms timeout set in SetReaderWriter or
                    // the end of the stream, ends the call with ConnectionError.
                    return ResponseType.ConnectionError;
                }
            }
            return result;
        }

        /// <summary>
        /// Записать пакет данных устройству
        /// </summary>
        /// <param name="data">массив байт</param>
        public void Write(byte[] data)
        {
            try
            {
                // The bytes go out raw with no length prefix. Exceptions are logged and swallowed,
                // so the caller gets no failure signal; the hex dump is logged only after a write
                // that did not throw.
                _writer.Write(data);
                _logService.WriteLog("Debug", "data block: " + BitConverter.ToString(data));
            }
            catch (Exception e)
            {
                _logService.WriteLog("Error", e.Message);
            }
        }

        private void SetReaderWriter(Stream stream)
        {
            _reader = new BinaryReader(stream);
            _writer = new BinaryWriter(stream);
            // Timeouts apply only to streams that support them; on other streams a read can block
            // indefinitely.
            if (stream.CanTimeout)
            {
                _reader.BaseStream.ReadTimeout = 5000;
                _writer.BaseStream.WriteTimeout = 5000;
            }
        }

        /// <summary>
        /// Returns Empty to ask the caller for another byte. The single-byte replies Rwc, Ack and
        /// Nak count only as the first byte of a message. Other text bytes collect in response
        /// until a carriage return.
        /// </summary>
        private ResponseType CheckByte(byte b, ref string response)
        {
            switch (b)
            {
                case ResponseConstants.Rwc:
                    {
                        if (response == String.Empty)
                        {
                            _logService.WriteLog("Debug", $"device response: {b}");
                            return ResponseType.Rwc;
                        }
                        else
                            break;
                    }
                case ResponseConstants.Ack:
                    {
                        if (response == String.Empty)
                        {
                            _logService.WriteLog("Debug", $"device response: {b}");
                            return ResponseType.Ack;
                        }
                        else
                            break;
                    }
                case ResponseConstants.Nak:
                    {
                        if (response == String.Empty)
                        {
                            _logService.WriteLog("Debug", $"device response: {b}");
                            return ResponseType.Nak;
                        }
                        else
                            break;
                    }
                // Example: the bytes of "timeout." then CR return Timeout. The LF that follows
                // stays in the stream and is skipped as the first byte of the next ReadResponse
                // call.
                case ResponseConstants.Cr:
                    {
                        _logService.WriteLog("Debug", $"device response: {ResponseStringToType(response)} {response}");
                        return ResponseStringToType(response);
                    }
                default:
                    {
                        // Each byte becomes one char; a line that passes 255 chars without a CR is
                        // given up as Unknown.
                        response += Convert.ToChar(b);
                        if (response.Length > 255)
                        {
                            _logService.WriteLog("Debug", string.Format(Resource.FirmwareLoader_НеизвестноеСообщение, response));
                            return ResponseType.Unknown;
                        }
                        else
                            break;
                    }
                case ResponseConstants.Lf:
                    break;
            }
            return ResponseType.Empty;
        }

        /// <summary>
        /// Exact, case-sensitive match against the known lines. Any other line is taken as the
        /// device name, stored in DeviceName and reported as CheckName.
        /// </summary>
        private ResponseType ResponseStringToType(string message)
        {
            switch (message)
            {
                case ResponseConstants.Password:
                    return ResponseType.WaitingForPassword;
                case ResponseConstants.Data:
                    return ResponseType.WaitingForData;
                case ResponseConstants.UpdateSuccess:
                    return ResponseType.UpdateSuccess;
                case ResponseConstants.Fail:
                    return ResponseType.ApplicationFail;
                case ResponseConstants.Timeout:
                    return ResponseType.Timeout;
                default:
                    DeviceName = message;
                    return ResponseType.CheckName;
            }
        }
    }
}
