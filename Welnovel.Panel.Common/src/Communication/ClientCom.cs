/*
 * Runs a serial-port client on top of the shared Client base. Open marks the client active, builds
 * a port object and queues GuardConnection, which checks once a second and, when the port is not
 * open, rebuilds and opens it, attaches the handlers, raises Connected and starts a Work thread.
 * Incoming bytes land in SerialDataReceived, which reads into one shared buffer and passes views
 * of it to four receive events. Work asks the NeedData handlers to fill _writeStream, optionally
 * waits for CTS, and writes the bytes under _writeSync. Close clears IsActual, so the guard loop
 * stops, and then tears the port down through CloseConnection.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Common.Communication
{
    public class ClientCom : Client
    {
        public static string PortName = "COM";
        private SerialPort _serialPort;
        /// <summary>
        /// Every read overwrites this buffer, so the streams and segments handed to handlers hold
        /// valid bytes only until the next read.
        /// </summary>
        private readonly byte[] _buffer = new byte[64000];
        /// <summary>
        /// Reused by Work on every pass; it is cleared at the start of each pass.
        /// </summary>
        private readonly MemoryStream _writeStream = new MemoryStream();

        private readonly object _writeSync = new object();
        public string Port { get; set; }
        public int BaudRate { get; set; } = 115200;
        public StopBits StopBits { get; set; } = StopBits.One;

        public int DataBits { get; set; } = 8;

        public Parity Parity { get; set; }

        /// <summary>
        /// When true, Work holds each send until the CTS line is asserted.
        /// </summary>
        public bool Cts { get; set; }
        public Handshake HandShake { get; set; }


        public ClientCom()
            : base(null)
        {
            // CTS waiting is on by default for every new client.
            Cts = true;
            EventsLogger.Debug(this, "COM PORT NAMES: " + string.Join("; ", SerialPort.GetPortNames()));
        }

        /// <summary>
        /// Any known line error closes the port as Close does, and the running guard loop reopens
        /// it. The default case throws for any error type not listed.
        /// </summary>
        private void SerialErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            string log;
            switch (e.EventType)
            {
                case SerialError.RXOver:
                    log =
                        "An input buffer overflow has occurred. There is either no room in the input buffer, or a character was received after the end-of-file (EOF) character.";
                    break;
                case SerialError.Overrun:
                    log = "A character-buffer overrun has occurred. The next character is lost.";
                    break;
                case SerialError.RXParity:
                    log = "The hardware detected a parity error.";
                    break;
                case SerialError.Frame:
                    log = "The hardware detected a framing error.";
                    break;
                case SerialError.TXFull:
                    log = "The application tried to transmit a character, but the output buffer was full.";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            EventsLogger.Debug(this, "Получена ошибка COM порта: {0}", log);
            EventsLogger.Debug(this, "Переподключаемся...");
            // Disconnecting is raised while the port still exists, and CloseConnection then raises
            // Disconnected.
            RaiseDisconnecting();
            CloseConnection();

        }

        private void SerialDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                var sp = sender as SerialPort;
                if (sp == null)
                    return;

                // Takes whatever is waiting, up to the full 64000-byte buffer, and returns the
                // count; for example 12 waiting bytes give n = 12.
                var n = sp.Read(_buffer, 0, _buffer.Length);
                if (n > 0)
                {
                    // The stream wraps the shared buffer rather than a copy, and SetLength(n)
                    // limits handlers to the n bytes just read.
                    using (var packet = new MemoryStream(_buffer))
                    {
                        packet.SetLength(n);
                        packet.Position = 0;
                        RaiseDataReceived(packet);
                        // The first handler may have moved the position, so it is reset so the
                        // second handler also reads from byte 0.
                        packet.Position = 0;
                        RaiseDataReceivedEx(packet);
                    }
                    // Both segments point at the same bytes as the stream above, so no extra copy
                    // is made.
                    RaiseDataReceived1(new ArraySegment<byte>(_buffer, 0, n));
                    RaiseDataReceived2(new ArraySegment<byte>(_buffer, 0, n));
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{C3478CF8-8D4D-457B-A506-5C28B49EFB01}");
            }
        }

        public override bool Open()
        {
            try
            {
                // Set before the guard starts; otherwise its loop would exit at once.
                IsActual = true;
                CreateSerialPort();


                // The port is built here but not opened. The guard sees it as not connected and
                // opens it about a second later, so true means only that the guard was started.
                PanelThreadHelper.QueueUserWorkItem(GuardConnection);
                return true;

            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{85CE3C31-9C11-4E7F-9E3D-632F884A6BEC}");
            }
            return false;
        }

        private void CreateSerialPort()
        {
            // The constructor gets BaudRate and HandShake, so OpenSync applies them too.
            _serialPort = new SerialPort(Port, BaudRate, Parity, DataBits, StopBits)
            {
                Handshake = HandShake,
                ReadBufferSize = 10 * 1024,
                WriteBufferSize = 10 * 1024,
                DtrEnable = true,
                RtsEnable = true,
                ReadTimeout = 3000,
                WriteTimeout = 3000,
            };
        }

        public override bool OpenSync()
        {
            try
            {
                // Builds and opens the port in one step and reports failure as false rather than
                // throwing.
                CreateSerialPort();
                _serialPort.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public override void Refresh()
        {
            // Drops the port; while the guard loop runs, it reopens it within about a second.
            CloseConnection();
        }


        private void GuardConnection()
        {
            while (IsActual)
            {
                try
                {
                    // The sleep comes first, so each check, including the first after Open, waits
                    // one second.
                    Thread.Sleep(1000);
                    if (!IsConnected)
                    {
                        // Disposes any stale port, including the unopened one from Open, before a
                        // new one is built.
                        CloseConnection();
                        CreateSerialPort();
                        // These IsActual checks let a Close that arrives during reopening stop the
                        // loop before Connected is raised.
                        if (!IsActual) break;
                        _serialPort.Open();
                        _serialPort.BaudRate = BaudRate;
                        _serialPort.Handshake = HandShake;
                        if (!IsActual) break;

                        RaiseConnected();
                        // Handlers are attached only after Open succeeds, and CloseConnection
                        // detaches them, so each port object gets exactly one set.
                        _serialPort.DataReceived += SerialDataReceived;
                        _serialPort.PinChanged += SerialPortPinChanged;
                        _serialPort.ErrorReceived += SerialErrorReceived;
                        // A new sender thread starts for each reconnect; the previous one has
                        // ended, because its loop stops once the old port is closed or nulled.
                        PanelThreadHelper.StartThread(Work, "ComClient");
                    }
                }
                catch (Exception ex)
                {
                    // A failed open, for example a missing port, is logged, and the next pass
                    // retries one second later.
                    EventsLogger.Error(this, ex, "{C023C9C5-73F7-43E0-9C1E-2184219A08F6}");
                }
            }
        }

        void Work()
        {
            // The loop ends as soon as CloseConnection closes or clears the port.
            while ((_serialPort != null) && (_serialPort.IsOpen))
            {
                try
                {
                    _writeStream.SetLength(0);
                    // The single & makes both handlers run on every pass. The loop stops only when
                    // both return false.
                    if (!RaiseNeedData(_writeStream) & !RaiseNeedDataEx(_writeStream))
                    {
                        break;
                    }

                    // Nothing to send, so the loop waits 1 ms and asks again.
                    if (_writeStream.Length == 0)
                    { Thread.Sleep(1); continue; }


                    if (Cts)
                    {
                        // Polls every 1 ms until the device asserts CTS or the port goes away.
                        while (IsConnected)
                        {
                            if (_serialPort.CtsHolding)
                                break;
                            Thread.Sleep(1);
                        }
                    }

                    _writeStream.Position = 0;
                    // The queued bytes are copied out of the reusable stream before writing.
                    byte[] buffer = new byte[_writeStream.Length];
                    _writeStream.Read(buffer, 0, buffer.Length);
                    // Shares its lock with Write, so a queued block and a direct write never
                    // interleave on the line.
                    lock (_writeSync)
                    {
                        foreach (var t in buffer)
                            _serialPort.BaseStream.WriteByte(t);
                        _serialPort.BaseStream.Flush();
                    }
                }
                catch (Exception ex)
                {
                    EventsLogger.Error(this, ex, "{E6BEE786-70B7-4733-B5C8-02DA4325FBD8}");
                }
            }
        }

        /// <summary>
        /// True only for a port that exists and is open. The port built by Open counts as not
        /// connected until the guard opens it.
        /// </summary>
        public override bool IsConnected => (_serialPort != null) && (_serialPort.IsOpen);

        public override void Close()
        {
            base.Close();
            try
            {
                // Cleared before teardown, so the guard loop will not reopen the port.
                IsActual = false;
                CloseConnection();
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{10D59CB3-360A-4265-8319-168E92843B55}");
            }
        }

        void CloseConnection()
        {
            // Works on a local copy, because the guard thread and the error handler can both call
            // this.
            var sp = _serialPort;
            if (sp == null)
                return;

            sp.Close();

            // The handlers are detached after closing and before disposing, so the disposed port
            // holds no reference back to this client.
            sp.DataReceived -= SerialDataReceived;
            sp.ErrorReceived -= SerialErrorReceived;
            sp.PinChanged -= SerialPortPinChanged;

            sp.Dispose();
            _serialPort = null;
            // Raised whenever a port object existed, even one that was never opened.
            RaiseDisconnected();

        }

        private void SerialPortPinChanged(object sender, SerialPinChangedEventArgs e)
        {
        }

        public override void Write(byte[] data)
        {
            // Sends the whole array; the ArraySegment constructor throws on a null array.
            Write(new ArraySegment<byte>(data, 0, data.Length));
        }

        public override void Write(ArraySegment<byte> data)
        {
            // A missing or closed port, or a segment with no array, drops the data silently
            // instead of throwing.
            var sp = _serialPort;
            if (sp == null)
                return;

            if (!sp.IsOpen)
                return;
            if (data.Array == null)
                return;
            // The lock keeps these direct writes from interleaving with each other and with the
            // sender loop in Work.
            lock (_writeSync)
                sp.Write(data.Array, data.Offset, data.Count);

        }

        protected override string GetConnectionInfo()
        {
            return Port;
        }
    }
}
