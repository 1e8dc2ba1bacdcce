/*
 * Adapts an event-driven peripheral channel to the ILoaderClient contract. The channel's
 * DataReceived event appends incoming bytes as ASCII to a shared text buffer. ReadResponse, on the
 * caller's thread, polls that buffer under the same lock until it holds a complete message, then
 * returns its ResponseType and cuts that message off the front. Connection state comes from the
 * channel's ConnectedStateChanged event, so Connect only reports it and Disconnect does nothing;
 * this class neither opens nor closes the channel.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.FirmwareLoader.Services;

namespace Welnovel.Periphery.FirmwareLoader.Client
{
    public class PeripheralChannelClient : ILoaderClient
    {
        private readonly IPeripheralChannel _channel;
        private readonly ILoadingLogService _logService;
        /// <summary>
        /// Kept in step with the channel by OnConnectedStateChanged. ReadResponse polls while it is
        /// true and returns ConnectionError once it turns false.
        /// </summary>
        private bool _isConnected;

        public string DeviceName { get; set; }

        /// <summary>
        /// A message is ready when the buffer holds a CRLF, consists of exactly one ACK, NAK or 'C'
        /// char, or has grown past 255 chars. Example: "\x06" alone is ready, but "wait" with no
        /// line end is not.
        /// </summary>
        private bool IsComplitedMessage
        {
            get { return _responseBuffer.Contains("\r\n") ||
                (_responseBuffer.Length == 1 && _responseBuffer.Any(r => r.Equals('\x06') || r.Equals('\x15') || r.Equals('C'))) ||
                _responseBuffer.Length > 255;
            }
        }

        private string _responseBuffer = string.Empty;

        /// <summary>
        /// Guards _responseBuffer between the channel's event thread and ReadResponse.
        /// </summary>
        private readonly object _bufferLock = new object();

        public PeripheralChannelClient(IPeripheralChannel channel, ILoadingLogService logService)
        {
            _logService = logService;
            _channel = channel;
            _channel.DataReceived += ProcessResponse;
            _channel.ConnectedStateChanged += OnConnectedStateChanged;

            // Initial state is read from the channel; later changes arrive only through the event.
            _isConnected = _channel.IsConnected;
        }

        private void OnConnectedStateChanged(IPeripheralChannel channel, bool isConnected)
        {
            _logService.WriteLog("Warn", $"Статус подключения к устройству {isConnected}");
            _isConnected = isConnected;
        }

        /// <summary>
        /// Ignores the connection data and succeeds only if the channel is already connected.
        /// </summary>
        public bool Connect(ConnectionData data)
        {
            return _isConnected;
        }

        public void Disconnect()
        {
        }

        public void Write(byte[] data)
        {
            _logService.WriteLog("Debug", BitConverter.ToString(data));
            _channel.SendData(data);
        }

        public ResponseType ReadResponse()
        {
            // Checks again without waiting, taking the lock afresh on each pass so ProcessResponse
            // can append in between.
            while(_isConnected)
            {
                lock (_bufferLock)
                {
                    if (IsComplitedMessage)
                    {
                        // Matches the whole buffer, so the one-byte replies are recognised only
                        // when nothing else is buffered. Anything longer goes to the prefix checks
                        // under default.
                        switch(_responseBuffer)
                        {
                            case "C":
                                _logService.WriteLog("Debug", $"device response {ResponseType.Rwc}");
                                _responseBuffer = _responseBuffer.Remove(0, 1);
                                return ResponseType.Rwc;
                            case "\x06":
                                _logService.WriteLog("Debug", $"device response {ResponseType.Ack}");
                                _responseBuffer = _responseBuffer.Remove(0, 1);
                                return ResponseType.Ack;
                            case "\x15":
                                _logService.WriteLog("Debug", $"device response {ResponseType.Nak}");
                                _responseBuffer = _responseBuffer.Remove(0, 1);
                                return ResponseType.Nak;
                            default:
                                // Each known prefix is removed up to and including the first CRLF,
                                // so later text stays for the next call. Example: "waiting for
                                // data\r\nC" returns WaitingForData and leaves "C", which the next
                                // call returns as Rwc.
                                if (_responseBuffer.StartsWith("waiting for data"))
                                {
                                    _logService.WriteLog("Debug", $"device response {ResponseType.WaitingForData}");
                                    _responseBuffer = _responseBuffer.Remove(0, _responseBuffer.IndexOf("\r\n", StringComparison.Ordinal) + 2);
                                    return ResponseType.WaitingForData;
                                }

                                if (_responseBuffer.StartsWith("application fail."))
                                {
                                    _logService.WriteLog("Error", $"device response {ResponseType.ApplicationFail}");
                                    _responseBuffer = _responseBuffer.Remove(0, _responseBuffer.IndexOf("\r\n", StringComparison.Ordinal) + 2);
                                    return ResponseType.ApplicationFail;
                                }

                                if (_responseBuffer.StartsWith("waiting for password"))
                                {
                                    _logService.WriteLog("Debug", $"device response {ResponseType.WaitingForPassword}");
                                    _responseBuffer = _responseBuffer.Remove(0, _responseBuffer.IndexOf("\r\n", StringComparison.Ordinal) + 2);
                                    return ResponseType.WaitingForPassword;
                                }

                                if (_responseBuffer.StartsWith("timeout."))
                                {
                                    _logService.WriteLog("Error", $"device response {ResponseType.Timeout}");
                                    _responseBuffer = _responseBuffer.Remove(0, _responseBuffer.IndexOf("\r\n", StringComparison.Ordinal) + 2);
                                    return ResponseType.Timeout;
                                }

                                if (_responseBuffer.StartsWith("update success."))
                                {
                                    _logService.WriteLog("Debug", $"device response {ResponseType.UpdateSuccess}");
                                    _responseBuffer = _responseBuffer.Remove(0, _responseBuffer.IndexOf("\r\n", StringComparison.Ordinal) + 2);
                                    return ResponseType.UpdateSuccess;
                                }

                                // An overlong buffer is reported as Unknown and left as it is.
                                if (_responseBuffer.Length > 255)
                                {
                                    _logService.WriteLog("Debug", $"device response {ResponseType.Unknown} [{_responseBuffer}]");
                                    return ResponseType.Unknown;
                                }

                                // Reaching here means the buffer has at most 255 chars and is not
                                // a lone reply char, so it holds a CRLF; the text before it
                                // becomes DeviceName.
                                _logService.WriteLog("Debug", $"device response {ResponseType.CheckName} [{_responseBuffer} {BitConverter.ToString(Encoding.ASCII.GetBytes(_responseBuffer))}]");
                                DeviceName = _responseBuffer.Substring(0, _responseBuffer.IndexOf("\r\n"));
                                _responseBuffer = _responseBuffer.Remove(0, _responseBuffer.IndexOf("\r\n", StringComparison.Ordinal) + 2);
                                return ResponseType.CheckName;
                        }
                    }
                }
            }
            // Reached only after the connection state drops; whatever is still buffered is logged.
            _logService.WriteLog("Error", $"device response buffer {_responseBuffer} ({ResponseType.ConnectionError})");
            return ResponseType.ConnectionError;
        }

        private void ProcessResponse(byte[] data)
        {
            lock (_bufferLock)
            {
                // Each received byte becomes one ASCII char, with bytes above 127 turned into '?'.
                // Text before a CRLF therefore matches the expected prefixes byte for byte.
                _responseBuffer += Encoding.ASCII.GetString(data);
            }
        }
    }
}
