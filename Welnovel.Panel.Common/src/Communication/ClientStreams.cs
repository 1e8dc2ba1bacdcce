/*
 * Defines an event-driven client base and one stream-replaying client. A subclass opens a
 * connection, writes data and reports incoming bytes through four receive events: a Stream, a
 * Stream with its sender, a raw segment, and a segment with its sender. It also raises connection
 * lifecycle events. StreamClient reads an existing Stream in 10000-byte chunks on a thread started
 * by Open. For each chunk it raises DataReceived, then DataReceivedEx, then a percent progress
 * value. Close raises Disconnecting, clears IsConnected and IsActual, then raises Disconnected;
 * clearing IsActual stops the read loop before its next chunk.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Common.Communication
{
    /// <summary>
    /// Each receive event has its own protected raiser. In this file StreamClient's reader raises
    /// DataReceived and DataReceivedEx.
    /// </summary>
    public abstract class Client : Helpers.NotifyPropertyChanged
    {
        /// <summary>
        /// Callback kept for subclasses; StreamClient passes null.
        /// </summary>
        protected readonly Action<Client> PrepareAction;

        protected Client(Action<Client> prepareAction)
        {
            PrepareAction = prepareAction;
        }

        public abstract bool Open();

        public abstract bool OpenSync();

        public virtual void Close()
        {
            RaiseDisconnecting();
        }

        public abstract void Refresh();

        public abstract bool IsConnected { get; }

        public event ServerDataEventHandler DataReceived;
        protected virtual void RaiseDataReceived(Stream stream)
        {
            // The thread culture is set through PanelThreadHelper on the thread raising the event,
            // before any handler runs.
            PanelThreadHelper.SetCurrentThreadCulture((System.Globalization.CultureInfo)null);
            if (DataReceived != null)
                DataReceived(stream);
        }

        public event ServerDataExEventHandler DataReceivedEx;

        public event Action<ArraySegment<byte>> DataReceived1;

        public event Action<Client, ArraySegment<byte>> DataReceived2;

        protected void RaiseDataReceived2(ArraySegment<byte> data)
        {
            var dr2 = DataReceived2;
            if (dr2 != null) dr2(this, data);
        }

        public event ServerDataEventHandler NeedData;
        /// <summary>
        /// Returns false when nobody is subscribed, so a caller can tell that no handler was asked
        /// to supply data. RaiseNeedDataEx follows the same rule.
        /// </summary>
        protected virtual bool RaiseNeedData(Stream stream)
        {
            var needData = NeedData;
            if (needData == null) return false;
            needData(stream);
            return true;
        }

        public event ServerDataExEventHandler NeedDataEx;

        public event EventHandler Connected;
        protected virtual void RaiseConnected()
        {
            RaisePropertyChanged("IsConnected");
            if (Connected != null) Connected(this, EventArgs.Empty);
        }

        public event EventHandler Disconnected;
        protected virtual void RaiseDisconnected()
        {
            RaisePropertyChanged("IsConnected");
            if (Disconnected != null) Disconnected(this, EventArgs.Empty);
        }

        public event EventHandler Disconnecting;
        protected virtual void RaiseDisconnecting()
        {
            var disconnecting = Disconnecting;
            if (disconnecting != null) disconnecting(this, EventArgs.Empty);

        }

        public event EventHandler ConnectionFailed;
        protected virtual void RaiseConnectionFailed()
        {
            var connectionFailed = ConnectionFailed;
            if (connectionFailed != null) connectionFailed(this, EventArgs.Empty);
        }

        protected virtual void RaiseDataReceivedEx(Stream stream)
        {
            var dataReceivedExHandler = DataReceivedEx;
            if (dataReceivedExHandler != null) dataReceivedExHandler(this, stream);
        }

        protected virtual bool RaiseNeedDataEx(Stream stream)
        {
            var needDataHandler = NeedDataEx;
            if (needDataHandler == null) return false;
            needDataHandler(this, stream);
            return true;
        }


        /// <summary>
        /// Keep-running flag: Open sets it true, Close sets it false, and StreamClient.Work checks
        /// it before each chunk.
        /// </summary>
        public bool IsActual;
        public abstract void Write(byte[] data);
        public abstract void Write(ArraySegment<byte> data);

        public override string ToString()
        {
            return GetConnectionInfo();
        }

        protected abstract string GetConnectionInfo();

        protected virtual void RaiseDataReceived1(ArraySegment<byte> data)
        {
            var dr1 = DataReceived1;
            if (dr1 != null) dr1(data);
        }
    }

    public class StreamClient : Client
    {
        private readonly Stream _stream;
        private bool _isConnected;

        public StreamClient(Stream stream) : base(null)
        {
            _stream = stream;
        }

        /// <summary>
        /// Connected handlers run before IsActual is set and before the reader thread starts, so
        /// they can subscribe to data events without missing the first chunk. OpenSync just calls
        /// this, so both return true at once while reading continues on the started thread.
        /// </summary>
        public override bool Open()
        {
            _isConnected = true;
            RaiseConnected();
            IsActual = true;
            PanelThreadHelper.StartThread(Work, "StreamClientWork", true, ApartmentState.Unknown);
            return true;
        }

        public override bool OpenSync()
        {
            return Open();
        }

        public override void Refresh()
        {
        }

        public event Action<double> OnProgress;

        private void Work()
        {
            var buffer = new byte[10000];
            // Loops until the source stream is exhausted or Close clears IsActual. The check runs
            // only between chunks, so a chunk already being dispatched is finished first.
            while (_stream.Position < _stream.Length && IsActual)
            {
                // Each chunk gets its own MemoryStream. Both receive events share that instance,
                // and its position is rewound before the second event is raised.
                MemoryStream outp = new MemoryStream();
                int count = _stream.Read(buffer, 0, buffer.Length);
                outp.Write(buffer, 0, count);
                outp.Position = 0;
                RaiseDataReceived(outp);
                outp.Position = 0;
                RaiseDataReceivedEx(outp);
                // Progress is the percentage of the source consumed. For a 25000-byte stream the
                // first 10000-byte chunk reports 40 and the last reports 100.
                RaiseOnProgress(100d * _stream.Position / _stream.Length);
            }
        }

        public override bool IsConnected
        {
            get { return _isConnected; }
        }


        /// <summary>
        /// The base call fires Disconnecting while IsConnected is still true; Disconnected fires
        /// only after both flags are cleared.
        /// </summary>
        public override void Close()
        {
            base.Close();
            _isConnected = false;
            IsActual = false;
            RaiseDisconnected();
        }

        public override void Write(byte[] data)
        {
        }

        public override void Write(ArraySegment<byte> data)
        {
        }


        protected override string GetConnectionInfo()
        {
            return "Stream";
        }

        protected virtual void RaiseOnProgress(double obj)
        {
            var onProgress = OnProgress;
            if (onProgress != null) onProgress(obj);
        }
    }
}
