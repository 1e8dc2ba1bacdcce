/*
 * Wraps a TCP or serial client, chosen from the connection parameters at construction, as the
 * channel a passive device plugin talks through. Client connect, disconnect and data events are
 * re-raised as this channel's own events, and connect and disconnect also set IsConnected on the
 * ConnectionParameters object passed in. The profile instrument's start and stop events are
 * relayed with the start channel and a flag telling whether the instrument is really connected.
 * Dispose closes the client and detaches the three client handlers.
 */
using System;
using System.IO.Ports;
using System.Net;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Maintenance;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.PassiveDevices.Common;
using Welnovel.Panel.Scheduler;
using Welnovel.Panel.Session;

namespace Welnovel.Panel.Profile
{
    public class PassiveDeviceCommunicationChannel : IPassiveDeviceChannel, IDisposable
    {
        private readonly Profile _profile;
        private readonly ConnectionParameters _connectionParameters;
        private readonly Client _client;

        /// <summary>
        /// Событие прихода данных
        /// </summary>
        public event Action<ArraySegment<byte>> DataRecveived;

        /// <summary>
        /// Отсылка данных на устройство
        /// </summary>
        public void WriteData(byte[] data)
        {
            // Data is dropped silently when there is no client or it is not connected.
            if (_client != null && _client.IsConnected)
                _client.Write(data);
        }


        public void WriteData(ArraySegment<byte> data)
        {
            _client.Write(data);
        }

        /// <summary>
        /// Событие подключения
        /// </summary>
        public event Action Connected;

        /// <summary>
        /// Событие потери соединения
        /// </summary>
        public event Action Disconnected;

        /// <summary>
        /// Запрос о старте метода по определенному каналу
        /// </summary>
        public event Action<int> OnRunMethod
        {
            // The handler is added to and removed from RunMethodProvider.OnRunMethod directly, so
            // it is never stored in this channel.
            add { RunMethodProvider.OnRunMethod += value; }
            remove { RunMethodProvider.OnRunMethod -= value; }
        }

        /// <summary>
        /// Запрос о друпе конфига
        /// </summary>
        public event Action OnRunConfig;

        /// <summary>
        /// Получает прибор Инлаб.
        /// </summary>
        /// <value>
        /// Прибор Инлаб.
        /// </value>
        public IInstrument2 Instrument
        {
            get { return _profile.Instrument; }
        }

        /// <summary>
        /// Старт анализа
        /// </summary>
        public event Action<int, bool> OnAnalysisStarted;

        /// <summary>
        /// Стоп анализа
        /// </summary>
        public event Action<int, bool> OnAnalysisStopped;

        /// <summary>
        /// Реконнект к устройству
        /// </summary>
        public void Reset()
        {
            EventsLogger.Info(this, "Выполняю переподключение по запросу плагина");

            if (_client == null)
                return;

            // Closing before opening makes the reconnect start from a closed connection.
            _client.Close();
            _client.Open();
        }

        public PassiveDeviceCommunicationChannel(Profile profile, ConnectionParameters connectionParameters)
        {
            _profile = profile;
            _connectionParameters = connectionParameters;

            // Only Tcp and Serial build a client; any other connection type throws
            // ArgumentOutOfRangeException, so a constructed channel always has a client.
            switch (connectionParameters.ConnectionType)
            {
                case ConnectionType.Tcp:
                    // The TCP client gets a callback that ignores its argument.
                    _client = new ClientTcp(_ => { })
                                  {
                                      Ip = new IPAddress(connectionParameters.Address),
                                      Port = connectionParameters.Port
                                  };
                    break;
                case ConnectionType.Serial:
                    // The port name is "COM" plus the number, so ComPort 3 gives "COM3"; handshake
                    // is off and CTS comes from the parameters.
                    _client = new ClientCom
                                  {
                                      Port = "COM" + connectionParameters.ComPort,
                                      BaudRate = connectionParameters.SerialPortBaudRate,
                                      HandShake = Handshake.None,
                                      Cts = connectionParameters.Cts
                                  };
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // These three subscriptions are the ones Dispose removes.
            _client.Connected += ClientConnected;
            _client.Disconnected += ClientDisconnected;
            _client.DataReceived1 += ClientDataReceived;

            // Слушаем старт-стоп
            profile.Instrument.Started += InstrumentAnalysisStarted;
            profile.Instrument.Stopped += InstrumentAnalysisStopped;
        }

        void InstrumentAnalysisStarted(object instrument, InstrumentMultiStartEventArgs e)
        {
            EventsLogger.Debug(this, "InstrumentStarted+");
            // The flag is true unless the instrument's runtime type has an IsFakeConnected
            // property whose value equals true. If the property is absent, or its value is false
            // or null, the flag is true; only a value of true gives false.
            var o = instrument.GetType().GetProperty("IsFakeConnected");
            var isRealChannel = o == null || !true.Equals(o.GetValue(instrument, null));
            if (OnAnalysisStarted != null)
                OnAnalysisStarted(e.StartChannel, isRealChannel);
            EventsLogger.Debug(this, "InstrumentStarted-");
        }

        void InstrumentAnalysisStopped(object instrument, InstrumentMultiStartEventArgs e)
        {
            var o = instrument.GetType().GetProperty("IsFakeConnected");
            // Uses the same real-channel rule as the start handler.
            var isRealChannel = o == null || !true.Equals(o.GetValue(instrument, null));
            if (OnAnalysisStopped != null)
                OnAnalysisStopped(e.StartChannel, isRealChannel);
        }

        private void ClientDataReceived(ArraySegment<byte> arraySegment)
        {
            // The null check means data arriving with no subscriber is discarded.
            if (DataRecveived != null)
                DataRecveived(arraySegment);
        }

        /// <summary>
        /// Клиент отвалился.
        /// </summary>
        private void ClientDisconnected(object sender, EventArgs e)
        {
            // Whoever else holds this ConnectionParameters instance sees the new state, including
            // the profile's connection entry it came from.
            _connectionParameters.IsConnected = false;

            if (Disconnected != null)
                Disconnected();
        }

        /// <summary>
        /// Клиент подключился.
        /// </summary>
        private void ClientConnected(object sender, EventArgs e)
        {
            _connectionParameters.IsConnected = true;

            if (Connected != null)
                Connected();
        }

        public void Connect()
        {
            _client.Open();
        }

        public void Disconnect()
        {
            _client.Close();
        }

        public bool IsConnected
        {
            get { return _client.IsConnected; }
        }

        /// <summary>
        /// The client is closed before its handlers are detached.
        /// </summary>
        public void Dispose()
        {
            _client.Close();
            _client.Connected -= ClientConnected;
            _client.Disconnected -= ClientDisconnected;
            _client.DataReceived1 -= ClientDataReceived;
        }
    }
}
