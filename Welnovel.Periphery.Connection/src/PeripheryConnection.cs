/*
 * TCP connection to a device with automatic reconnection. BeginConnect starts an asynchronous
 * connect. OnConnected then starts reading, and if no connection resulted while a client still
 * exists, it starts another attempt. Each read callback raises RawData with the raw chunk and
 * appends it to an accumulating buffer. Utils.GetCadrs then splits off complete frames, each
 * raised through CheckCadr, before the next read starts. Send writes under the same lock on this
 * object that guards _client, and a failed write or read starts a new connect to the last address.
 * ResetMoha sends a one-off HTTP GET to a fixed page on the device's address from a background
 * worker.
 */
using Welnovel.Analytic31.CommonClasses;
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;

namespace Welnovel.Periphery.Connection
{
    /// <summary>
    /// Подключение к Wi-Fi
    /// </summary>
    public class PeripheryConnection : BasePropertyChanged
    {
        /// <summary>
        /// Set to null by Disconnect and Close; IsConnected reports false for null by catching the
        /// exception.
        /// </summary>
        private TcpClient _client;

        /// <summary>
        /// One 2,000,000-byte read buffer reused for every read; each callback copies its bytes out
        /// before it issues the next read.
        /// </summary>
        private byte[] tcpbuffer = new byte[2000000];
        /// <summary>
        /// Holds bytes across reads so a frame split over two reads is completed; GetCadrs removes
        /// what has been consumed.
        /// </summary>
        private byte[] inBuffer = new byte[0];

        IAsyncResult _connectResult;

        private readonly BackgroundWorker _bg;
        private IPAddress _ip;
        private int _port;

        public const string IsConnectedStr = "IsConnected";
        private bool _isConnecting;

        public PeripheryConnection()
        {
            _bg = new BackgroundWorker();
            _bg.DoWork += BG_ResetMoha_DoWork;
        }

        /// <summary>
        /// Подключение к дозатору, на указанный порт. Благодаря IsConnected можно узнать результат подключения.
        /// Использует IsConnecting
        /// </summary>
        /// <param name="address"></param>
        /// <param name="port"></param>
        public void BeginConnect(IPAddress address, int port)
        {
            // Set before the lock; OnConnected or Disconnect clears it.
            IsConnecting = true;
            _ip = address;
            _port = port;
            lock (this)
            {
                try
                {
                    // The existing client is reused. If its BeginConnect throws, it is closed and
                    // replaced, and the connect is tried once more; an exception from that second
                    // try reaches the caller.
                    if (_client == null) _client = new TcpClient();
                    _connectResult = _client.BeginConnect(address, port, OnConnected, null);
                }
                catch (Exception)
                {
                    try
                    {
                        _client.Close();
                    }
                    catch (Exception)
                    {

                    }
                    _client = new TcpClient();
                    _connectResult = _client.BeginConnect(address, port, OnConnected, null);
                }

            }
        }

        public void ResetMoha()
        {
            // Calls made while a previous request is still running are ignored.
            if (_bg.IsBusy) return;
            _bg.RunWorkerAsync();
        }

        private void BG_ResetMoha_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Uses the address stored by the last BeginConnect; with none stored the exception
                // is caught. The response is closed unread, and a timeout after 5000 ms is
                // swallowed as well.
                var address = string.Format("http://{0}/09Set.htm?Submit=Submit", _ip.ToString());
                var request = (HttpWebRequest)WebRequest.Create(address);
                request.Timeout = 5000;
                request.GetResponse().Close();
            }
            catch (Exception)
            {

            }
        }

        private void ReConnect()
        {
            BeginConnect(_ip, _port);
        }

        /// <summary>
        /// If _client is already null, the exception is caught before IsConnecting is cleared or
        /// the notification is raised.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                lock (this)
                {
                    _client.Close();
                    _client = null;
                }
                IsConnecting = false;
                OnPropertyChanged(IsConnectedStr);
            }
            catch (Exception)
            {

            }
        }

        public void BeginConnect(string address, int port)
        {
            BeginConnect(new IPAddress(Utils.ToByteArray(address)), port);
        }

        /// <summary>
        /// Unlike Disconnect, there is no catch here and IsConnecting is left unchanged.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                _client.Close();
                _client = null;
                OnPropertyChanged(IsConnectedStr);
            }
        }

        /// <summary>
        /// Raises IsConnected either way. A failed attempt is followed by another one for as long
        /// as _client is not null, so attempts repeat until one succeeds or Disconnect/Close clears
        /// the client.
        /// </summary>
        private void OnConnected(IAsyncResult ar)
        {
            IsConnecting = false;
            if (ar.IsCompleted)
            {
                BeginRead(_client);
            }
            OnPropertyChanged(IsConnectedStr);
            if (!IsConnected && _client != null) ReConnect();
        }

        /// <summary>
        /// Определяет статус подключения
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    return _client.Connected;
                }
                catch (Exception)
                {

                    return false;
                }
            }
        }

        public bool IsConnecting
        {
            get { return _isConnecting; }
            set
            {
                _isConnecting = value;
                OnPropertyChanged("IsConnecting");
            }
        }

        /// <summary>
        /// The client is passed as the async state so the callback finishes the read on the client
        /// that started it, even if _client has since been replaced.
        /// </summary>
        private void BeginRead(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                stream.BeginRead(tcpbuffer, 0, tcpbuffer.Length, CallBack, client);
            }
            catch (Exception)
            {
            }
        }

        private void CallBack(IAsyncResult asyncResult)
        {
            var client = (TcpClient)asyncResult.AsyncState;
            try
            {
                var stream = client.GetStream();
                var cnt = stream.EndRead(asyncResult);

                // Subscribers get the shared buffer plus a count; they must copy anything they
                // keep, because the next read overwrites it.
                OnRawData(tcpbuffer, cnt);

                // Appends at the current end of inBuffer, since startPos equals its length.
                Utils.Copy(tcpbuffer, ref inBuffer, inBuffer.Length, cnt);
                foreach (var cadr in Utils.GetCadrs(ref inBuffer))
                {
                    OnCheckCadr(cadr);
                }
                lock (this)
                {
                    // Issued under the lock so it cannot interleave with Close or Disconnect
                    // replacing _client.
                    BeginRead(client);
                }
            }
            catch (Exception)
            {
                // Any read error on the current client starts a new connect to the last
                // address.
                lock (this)
                {
                    // Comparing with the current _client keeps a failure on a replaced client from
                    // starting an extra connect.
                    if (client == _client) ReConnect();
                }
            }
        }

        public event Action<byte[]> CheckCadr;

        private void OnCheckCadr(byte[] cadr)
        {
            var handler = CheckCadr;
            if (handler != null) handler(cadr);
        }

        public event Action<byte[], int> RawData;

        private void OnRawData(byte[] data, int count)
        {
            var handler = RawData;
            if (handler != null) handler(data, count);
        }

        /// <summary>
        /// Writes synchronously under the lock. Any failure, including a null client, triggers
        /// ReConnect, and the bytes are not sent again.
        /// </summary>
        public void Send(byte[] ar)
        {
            var outBytes = ar;
            try
            {
                lock (this)
                {
                    var stream = _client.GetStream();
                    stream.Write(outBytes, 0, outBytes.Length);
                }
            }
            catch (Exception)
            {
                ReConnect();
            }
        }

    }
}
