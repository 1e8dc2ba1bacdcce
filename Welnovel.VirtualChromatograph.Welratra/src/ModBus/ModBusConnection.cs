/*
 * Transport layer for the Modbus master. Subclasses pass raw chunks to OnDataReceived, which
 * buffers them until the PacketFull predicate (set by ModBusMaster) accepts the accumulated bytes,
 * then raises DataReceived with the whole buffer and starts over. The serial implementation opens
 * an 8N1 SerialPort, reads whatever bytes arrive in its event handler, sends with WriteData, and
 * uses one lock for both reading and writing. Open and Close raise Connected or Disconnected and a
 * PropertyChanged notice for IsConnected.
 */
using System;
using System.IO.Ports;
using System.Linq;
using Welnovel.VirtualChromatograph.Common.Helpers;
using Welnovel.VirtualChromatograph.Common.Interfaces;

namespace Welnovel.VirtualChromatograph.Welratra.ModBus
{
    #region Abstract cclass
    public abstract class ModBusConnection : IDisposable, ILcConnection
    {
        /// <summary>
        /// Holds a partial packet across calls to OnDataReceived until PacketFull accepts it.
        /// </summary>
        private byte[] _buffer;

        public abstract bool Open();
        public abstract void Close();

        public abstract event EventHandler Connected;
        public abstract event EventHandler Disconnected;

        public event ReceivedDataHandler DataReceived;

        public PacketFullHandler PacketFull { get; set; }

        public abstract void WriteData(byte[] data);
        public abstract bool IsConnected { get; }

        protected virtual void OnDataReceived(byte[] data)
        {
            _buffer = _buffer == null ? data : _buffer.Concat(data).ToArray();
            // Without a predicate every chunk is passed on at once. With a predicate that rejects
            // the buffer, the bytes are kept and the next chunk is appended to them.
            if (PacketFull != null && !PacketFull(this, _buffer))
            {
                return;
            }

            var handler = DataReceived;
            if (handler != null)
            {
                handler(this, _buffer);
            }

            // The buffer is cleared after delivery whether or not anyone handled the event, so the
            // next chunk starts a new packet.
            _buffer = null;
        }

        /// <summary>
        /// Dispose is implemented explicitly, so it is reached through an IDisposable reference or
        /// a using block; it only calls Close.
        /// </summary>
        void IDisposable.Dispose()
        {
            Close();
        }
    }
    #endregion

    #region Serial realization
    public class ModBusSerialConnection : ModBusConnection, ILcSerialConnection
    {
        protected readonly SerialPort SerialPort;
        private readonly object _syncObject = new object();

        public ModBusSerialConnection(string port, SerialBaudRate baudRate = SerialBaudRate.Baud115200)
        {
            // 8 data bits, no parity, one stop bit, with DTR and RTS asserted and 10 KB read and
            // write buffers.
            SerialPort = new SerialPort(port, (int)baudRate, Parity.None, 8, StopBits.One)
            {
                DtrEnable = true,
                RtsEnable = true,
                WriteBufferSize = 1024 * 10,
                ReadBufferSize = 1024 * 10
            };

            // SerialPort raises DataReceived on a secondary thread, so packet assembly and the
            // master's handler run off the caller's thread.
            SerialPort.DataReceived += SerialPortDataReceived;
        }

        protected virtual void SerialPortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {

            // Taking the lock that WriteData also uses keeps a read from running while a write is
            // in progress.
            lock (_syncObject)
            {
                var sp = sender as SerialPort;
                if (sp == null) { return; }

                var buffer = new byte[sp.ReadBufferSize];
                // Read returns how many bytes it actually copied, up to the buffer size, and only
                // that many are passed on.
                var n = sp.Read(buffer, 0, buffer.Length);
                OnDataReceived(buffer.Take(n).ToArray());
            }
        }

        public override bool Open()
        {
            try
            {
                SerialPort.Open();
                // Connected and the IsConnected notice are raised only after Open succeeds. Any
                // exception from the port makes the method return false.
                RaiseConnected();
                PropertyChanged.Raise(this, "IsConnected");
                return true;
            }
            catch
            {
                return false;
            }
        }

        public override void Close()
        {
            // The events are raised after SerialPort.Close, even when the port was not open.
            SerialPort.Close();
            RaiseDisconnected();
            PropertyChanged.Raise(this, "IsConnected");
        }

        public override event EventHandler Connected;

        public override event EventHandler Disconnected;

        private void RaiseConnected()
        {
            if (Connected != null) { Connected(this, new EventArgs()); }
        }

        private void RaiseDisconnected()
        {
            if (Disconnected != null) { Disconnected(this, new EventArgs()); }
        }

        public override void WriteData(byte[] data)
        {
            lock (_syncObject)
            {
                // Data written while the port is closed is dropped without an error. The master
                // then sees no reply and reports a timeout.
                if (!SerialPort.IsOpen) { return; }
                SerialPort.Write(data, 0, data.Length);
            }
        }

        public override bool IsConnected { get { return SerialPort.IsOpen; } }
        public SerialBaudRate BaudRate
        {
            get { return (SerialBaudRate)SerialPort.BaudRate; }
            set { SerialPort.BaudRate = (int)value; }
        }

        public string Port
        {
            get { return SerialPort.PortName; }
            set { SerialPort.PortName = value; }
        }

        /// <summary>
        /// In the shown code it is raised only for "IsConnected", by Open and Close.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
    #endregion
}
