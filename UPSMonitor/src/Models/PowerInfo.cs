/*
 * Polls a WebSocket battery service and turns its replies and the system power line state into UI
 * events and cool-mode actions. After Start creates the socket and starts the dispatcher timer,
 * each tick either sends Hello and parses one protobuf BatteryInfo reply, or, while the socket is
 * closed, retries the connection every tenth tick. Every tick then raises UpdateEvent and raises
 * ConnectEvent when the no-system-battery bit flips. It also compares the service line status and
 * the system PowerLineStatus with the previous tick to start or cancel CoolModeSender.
 * SystemEvents.PowerModeChanged drives the same sender, whose Start and Cancel ignore repeats.
 */
using Google.Protobuf;
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Forms;
using SystemPowerTransport;
using Microsoft.Win32;

namespace UPSMonitor.Models
{
    #region Events
    /// <summary>
    /// The message is converted into a BatteryState when the event is raised.
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        public UpdateEventArgs(BatteryInfo bi)
        {
            Battery = new BatteryState(bi);
        }
        public BatteryState Battery { get; }
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string msg)
        {
            Message = msg;
        }
        public string Message { get; }
    }

    /// <summary>
    /// Connect true means the battery appeared, with its reported Name; false means it went away,
    /// with an empty name.
    /// </summary>
    public class ConnectEventArgs : EventArgs
    {
        public ConnectEventArgs(bool c, string name)
        {
            Connect = c;
            Name = name;
        }
        public bool Connect { get; }
        public string Name { get; }
    }

    #endregion


    internal class PowerInfo
    {
        public delegate void UpdateEventHandler(object sender, UpdateEventArgs e);
        public event UpdateEventHandler UpdateEvent;
        public event EventHandler<MessageEventArgs> MessageEvent;
        public event EventHandler<ConnectEventArgs> ConnectEvent;

        /// <summary>
        /// Request payload; every poll sends it and expects one BatteryInfo reply.
        /// </summary>
        private const string Hello = "hello";
        private ClientWebSocket ws_;
        /// <summary>
        /// Read once from settings at construction; changing WSConnect later does not affect this
        /// instance.
        /// </summary>
        private readonly Uri uri_ = new Uri(Settings.Instance.WSConnect);
        private System.Threading.CancellationToken ct_;
        /// <summary>
        /// Replies longer than 256 bytes do not arrive in one receive and are not parsed.
        /// </summary>
        private readonly byte[] recvBuffer_ = new byte[256];
        private ArraySegment<byte> recvData_;
        /// <summary>
        /// The whole 256-byte segment is sent, so each request is the five ASCII bytes of Hello
        /// followed by zero bytes.
        /// </summary>
        private readonly byte[] sendBuffer_ = new byte[256];
        private ArraySegment<byte> sendData_;

        private const UInt32 batFlagNoSystemBattery = 0x80u;
        /// <summary>
        /// Starts with the no-system-battery bit set, so the first reply with the bit clear raises
        /// a connect event.
        /// </summary>
        private UInt32 batFlagsSave_ = batFlagNoSystemBattery;
        /// <summary>
        /// Counts ticks spent with the socket not open; a reconnect is tried whenever it reaches a
        /// multiple of ten.
        /// </summary>
        private int counter_;
        /// <summary>
        /// Set while a send and its receive are being awaited.
        /// </summary>
        private bool busy_;
        /// <summary>
        /// Service line status from the previous tick, compared to detect transitions.
        /// </summary>
        private ACLineStatus lineStatus_;
        public CoolModeSender CoolModeSender { get; } = new CoolModeSender();
        /// <summary>
        /// System power status from the previous tick, refreshed at the end of each tick.
        /// </summary>
        private PowerStatus systemPowerStatus_ = SystemInformation.PowerStatus;
        private readonly DispatcherTimer timer_ = new DispatcherTimer();
        public PowerInfo()
        {
            recvData_ = new ArraySegment<byte>(recvBuffer_);
            sendData_ = new ArraySegment<byte>(sendBuffer_);

            // Power-mode changes drive cool mode independently of the timer and of the socket.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        }

        protected virtual void RaiseOnUpdateEvent(BatteryInfo bi)
        {
            UpdateEvent?.Invoke(this, new UpdateEventArgs(bi));
        }
        protected virtual void RaiseOnMessageEvent(string msg)
        {
            MessageEvent?.Invoke(this, new MessageEventArgs(msg));
        }
        protected virtual void RaiseOnConnectEvent(bool c, string name)
        {
            ConnectEvent?.Invoke(this, new ConnectEventArgs(c, name));
        }

        /// <summary>
        /// Async void on a dispatcher timer: continuations resume on the UI thread, and a tick
        /// that arrives while a reply is pending is skipped.
        /// </summary>
        private async void _OnTimerTick(object sender, EventArgs e)
        {
            if (busy_) return;
            // Placeholder used when no reply is parsed. The no-system-battery bit and a life of
            // uint.MaxValue make an unavailable service look like a missing battery.
            var batteryInfo = new BatteryInfo()
            {
                Line = BatteryInfo.Types.ACLineStatus.Unknown,
                Flag = batFlagNoSystemBattery,
                LifePercent = uint.MaxValue,
                Name = "",
                Manufacture = "",
                Serial = ""
            };
            App.Logger.Debug("WebSocket: {0} {1}", ws_.State, counter_);
            if (ws_.State == WebSocketState.Open)
            {
                counter_ = 0;
                busy_ = true;
                try
                {
                    App.Logger.Debug("WebSocket: Send hello...");
                    // Overwrites only the first five bytes; the rest of the buffer stays as it
                    // was.
                    Encoding.ASCII.GetBytes(Hello).CopyTo(sendBuffer_, 0);
                    await ws_.SendAsync(sendData_, WebSocketMessageType.Text, true, ct_);
                    App.Logger.Debug("WebSocket: Wait for response...");
                    var result = await ws_.ReceiveAsync(recvData_, ct_);
                    // Only a reply that completes in this single receive is parsed; otherwise the
                    // placeholder stands.
                    if (result.EndOfMessage)
                    {
                        App.Logger.Debug("WebSocket: recv {0} bytes, msg: {1}", result.Count, result.MessageType);
                        try
                        {
                            // Parses just the received Count bytes; a malformed reply leaves the
                            // placeholder in place and is reported as a message.
                            batteryInfo = BatteryInfo.Parser.ParseFrom(recvBuffer_, 0, result.Count);
                            App.Logger.Debug($"Recieve {result.Count}: {batteryInfo.Line}, Life: {batteryInfo.LifePercent}%, Flag: {batteryInfo.Flag:X4}, Name: \"{batteryInfo.Name}\"");
                        }
                        catch (InvalidProtocolBufferException ex)
                        {
                            App.Logger.Error(ex, "WebSocket: {0}", ex);
                            RaiseOnMessageEvent(ex.Message);
                        }
                    }
                    else
                    {
                        App.Logger.Debug("WebSocket: continue recv...");
                        result = await ws_.ReceiveAsync(recvData_, ct_);
                    }
                }
                catch (WebSocketException ex)
                {
                    // A send or receive failure is logged and reported, and the tick still raises
                    // its events with the placeholder.
                    App.Logger.Error(ex, "WebSocket: {0}", ex);
                    RaiseOnMessageEvent(ex.Message);
                }
                finally
                {
                    busy_ = false;
                }
            }
            else if (ws_.State == WebSocketState.None || ws_.State == WebSocketState.Closed || ws_.State == WebSocketState.Aborted || ws_.State == WebSocketState.CloseReceived)
            {
                // The Connecting and CloseSent states match neither branch and just wait. Example:
                // with a 2-second poll interval, a reconnect is tried every 20 seconds.
                counter_++;
                if ((counter_ % 10) == 0)
                {
                    App.Logger.Debug("WebSocket: connect {0}...", uri_);
                    RaiseOnMessageEvent($"WebSocket connect {uri_}...");
                    try
                    {
                        // A ClientWebSocket can connect only once, so each attempt needs a fresh
                        // instance.
                        ws_ = new ClientWebSocket();
                        await ws_.ConnectAsync(uri_, ct_);
                        if (ws_.State == WebSocketState.Open)
                        {
                            counter_ = 0;
                            RaiseOnMessageEvent($"WebSocket connect OK");
                        }
                    }
                    catch (WebSocketException ex)
                    {
                        App.Logger.Error(ex, "WebSocket ConnectAsync: {0}", ex);
                        RaiseOnMessageEvent(ex.Message);
                    }
                    catch (ObjectDisposedException ex)
                    {
                        // Logged only, without a message event.
                        App.Logger.Error(ex, "WebSocket ConnectAsync: {0}", ex);
                    }
                    App.Logger.Debug("WebSocket: {0}", ws_.State);
                }
            }

            // Example: saved flag 0x80 and new flag 0x08 mean the bit was set before and is clear
            // now, so the battery is reported as connected.
            if ((batFlagsSave_ & batFlagNoSystemBattery) == batFlagNoSystemBattery &&
                (batteryInfo.Flag & batFlagNoSystemBattery) == 0)
                RaiseOnConnectEvent(true, batteryInfo.Name);

            // The reverse transition reports a disconnect.
            if ((batFlagsSave_ & batFlagNoSystemBattery) == 0 &&
                (batteryInfo.Flag & batFlagNoSystemBattery) == batFlagNoSystemBattery)
                RaiseOnConnectEvent(false, "");

            batFlagsSave_ = batteryInfo.Flag;

            // Raised on every tick, including ticks with no reply.
            RaiseOnUpdateEvent(batteryInfo);

            // Line changes reported by the service start or cancel cool mode only when the reply
            // carries the no-system-battery bit.
            if ((batteryInfo.Flag & batFlagNoSystemBattery) == batFlagNoSystemBattery)
            {
                if (batteryInfo.Line == BatteryInfo.Types.ACLineStatus.Online && lineStatus_ == ACLineStatus.Offline)
                {
                    App.Logger.Info("Cool mode cancel from service...");
                    CoolModeSender.Cancel();
                }

                if (batteryInfo.Line == BatteryInfo.Types.ACLineStatus.Offline && lineStatus_ == ACLineStatus.Online)
                {
                    App.Logger.Info("Cool mode start from service...");
                    CoolModeSender.Start();
                }
            }

            // Independently of the service, a system line change from Online to Offline starts
            // cool mode and the reverse change cancels it.
            if (SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Offline && systemPowerStatus_.PowerLineStatus == PowerLineStatus.Online)
            {
                App.Logger.Info("Cool mode start from system power status...");
                CoolModeSender.Start();
            }
            else if (SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Online && systemPowerStatus_.PowerLineStatus == PowerLineStatus.Offline)
            {
                App.Logger.Info("Cool mode cancel from system power status...");
                CoolModeSender.Cancel();
            }
            // Saved for the next tick's transition checks.
            systemPowerStatus_ = SystemInformation.PowerStatus;
            lineStatus_ = (ACLineStatus)batteryInfo.Line;
        }

        public async void Start()
        {
            // Removing the handler first keeps a repeated Start from subscribing it twice.
            timer_.Tick -= _OnTimerTick;
            timer_.Tick += _OnTimerTick;
            var timeout = Settings.Instance.QueryUpsStatusTimeout;

            App.Logger.Info("Start query UPS status {0} sec...", timeout);
            // QueryUpsStatusTimeout is taken as whole seconds.
            timer_.Interval = new TimeSpan(0, 0, timeout);
            // The timer runs before the connect completes; ticks in the meantime see Connecting
            // and do nothing.
            timer_.Start();

            App.Logger.Debug("WebSocket: connect {0}...", uri_);
            RaiseOnMessageEvent($"WebSocket connect {uri_}...");
            try
            {
                ws_ = new ClientWebSocket();
                await ws_.ConnectAsync(uri_, ct_);
                if (ws_.State == WebSocketState.Open)
                {
                    counter_ = 0;
                    RaiseOnMessageEvent($"WebSocket connect OK");
                }
            }
            catch (WebSocketException e)
            {
                App.Logger.Error("WebSocket ConnectAsync({0})", uri_, e);
                RaiseOnMessageEvent(e.Message);
            }
            App.Logger.Debug("WebSocket: {0}", ws_.State);
        }

        public async void Stop()
        {
            // Stopping the timer first keeps ticks from using the socket during the close.
            timer_.Stop();
            App.Logger.Debug("WebSocket: close...");
            try
            {
                // Only an open socket is closed; it is not disposed, and the next Start replaces
                // it.
                if (ws_.State == WebSocketState.Open)
                    await ws_.CloseAsync(WebSocketCloseStatus.NormalClosure, "Bye", ct_);
            }
            catch (WebSocketException ex)
            {
                App.Logger.Error(ex, "WebSocket CloseAsync WebSocketException");
            }
            catch (ObjectDisposedException ex)
            {
                App.Logger.Error(ex, "WebSocket CloseAsync ObjectDisposedException");
            }
            App.Logger.Debug("WebSocket: {0}", ws_.State);
        }
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {

            // Uses the current line status rather than the event's mode; an Unknown status changes
            // nothing.
            switch (SystemInformation.PowerStatus.PowerLineStatus)
            {
                case PowerLineStatus.Offline:
                    App.Logger.Info("Cool mode start from system power events...");
                    CoolModeSender.Start();
                    break;
                case PowerLineStatus.Online:
                    App.Logger.Info("Cool mode cancel from system power events...");
                    CoolModeSender.Cancel();
                    break;
                default:
                    break;
            }
        }
    }
}
