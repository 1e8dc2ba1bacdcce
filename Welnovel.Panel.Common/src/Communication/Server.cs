/*
 * Runs a TCP server that accepts many clients. Open starts a listener and a task running
 * ConnectionWork. That loop blocks on accept, turns away clients beyond MaxClientsCount, adds the
 * rest to Clients, raises OnClientConnected and starts an asynchronous read chain with a buffer
 * for each client. AsyncReadCallback forwards each chunk to DataReceived and DataReceivedEx,
 * re-arms the read, and removes the client on a zero-length read or an error. Write sends to every
 * client that passes an optional filter and drops any whose write fails. Close stops the accept
 * loop, closes all clients and stops the listener.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Common.Communication
{

    /// <summary>
    /// Makes the listener's protected Active flag public, so IsWorking can read it.
    /// </summary>
    public class TcpListenerEx : TcpListener
    {
        public TcpListenerEx(IPEndPoint localEp) : base(localEp)
        {
        }

        public TcpListenerEx(IPAddress localaddr, int port) : base(localaddr, port)
        {
        }

        public new bool Active => base.Active;
    }

    [Serializable]
    public class Server : NotifyPropertyChanged, IDisposable
    {
        private IPAddress _ip = IPAddress.Any;
        private int _port = 2010;
        private TcpListenerEx _server;
        private Task _connectionTask;

        /// <summary>
        /// Ends the accept loop and stops reads from being re-armed once cleared.
        /// </summary>
        private bool _isServerActual = true;

        /// <summary>
        /// Every shown change to this collection goes through PanelThreadHelper.Invoke.
        /// </summary>
        private readonly ObservableCollection<ClientStream> _clients = new ObservableCollection<ClientStream>();
        /// <summary>
        /// Holds one 10000-byte read buffer per client; RaiseClientDisconnected removes the entry.
        /// </summary>
        readonly ConcurrentDictionary<ClientStream, byte[]> _readingBuffers = new ConcurrentDictionary<ClientStream, byte[]>();
        private int _maxClientsCount = 100;

        public void Open()
        {
            _isServerActual = true;
            try
            {
                _server = new TcpListenerEx(Ip, Port);
                _server.Start();
                // Accepting runs on its own task, because AcceptTcpClient blocks until a client
                // arrives.
                _connectionTask = new Task(ConnectionWork);
                _connectionTask.Start();
            }
            catch (Exception ex)
            {
                // If the listener fails to start, the error is logged and IsWorking stays false.
                EventsLogger.Error(this, ex, "{B73F66D6-03E3-4807-8DA8-B882E4211A35}");
            }

            RaisePropertyChanged(nameof(IsWorking));

            EventsLogger.Info(this, $"Server started {Ip}:{Port}");
        }

        public ObservableCollection<ClientStream> Clients => _clients;

        public void Close()
        {
            // Cleared first, so pending read callbacks do not re-arm once their clients are
            // closed.
            _isServerActual = false;
            if (_server == null)
                return;

            foreach (var client in Clients)
            {
                client?.Client.Close();
            }

            PanelThreadHelper.Invoke((() => { Clients.Clear(); }));
            // Stopping the listener ends the blocked accept. ConnectionWork treats an Interrupted
            // socket error as the signal to leave its loop.
            _server.Stop();

            RaisePropertyChanged(nameof(IsWorking));
            EventsLogger.Info(this, $"Server closed {Ip}:{Port}");
        }

        public IPAddress Ip
        {
            get => _ip;
            set => SetProperty(ref _ip, value);
        }

        public int Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        public void Dispose()
        {
            Close();
        }

        public bool IsWorking => (_server != null) && _server.Active;

        private void ConnectionWork()
        {
            while (_isServerActual)
            {
                try
                {
                    var clientStream = new ClientStream(_server.AcceptTcpClient());

                    // The limit is checked at each accept. With the default of 100 and 100 clients
                    // listed, the 101st connection is closed at once. Lowering the limit does not
                    // drop existing clients.
                    if (_clients.Count >= MaxClientsCount)
                    {
                        EventsLogger.Debug(this,
                            $"Max clients count({MaxClientsCount}) == clients count({_clients.Count})");
                        EventsLogger.Debug(this, $"Не могу подключить клиента {clientStream.Client.Client.RemoteEndPoint}");
                        clientStream.Stream.Write(new byte[0], 0, 0);
                        clientStream.Stream.Dispose();
                        continue;
                    }

                    PanelThreadHelper.Invoke((() => { Clients.Add(clientStream); }));
                    RaiseClientConnected(clientStream);

                    // GetOrAdd makes one 10000-byte buffer per client and reuses it for every read
                    // of that client.
                    byte[] readingBuffer = _readingBuffers.GetOrAdd(clientStream, stream=> new byte[10000]);
                    clientStream.Stream.BeginRead(readingBuffer, 0, readingBuffer.Length, AsyncReadCallback, clientStream);
                }
                catch (SocketException ex)
                {
                    // Interrupted comes from Stop during Close and ends the loop; other socket
                    // errors are logged and accepting continues.
                    if (ex.SocketErrorCode == SocketError.Interrupted)
                        break;
                    EventsLogger.Error(this, ex, "{E47B3F28-48E8-4912-9D2C-54FB38F72632}");
                }
                catch (Exception ex)
                {
                    EventsLogger.Error(this, ex, "{E47B3F28-48E8-4912-9D2C-54FB38F72632}");
                }
            }
        }

        private void AsyncReadCallback(IAsyncResult ar)
        {
            var clientStream = ar?.AsyncState as ClientStream;
            if (clientStream== null) 
                return;

            try
            {
                // Yields 0 if the stream is missing, which takes the disconnect path below.
                var n = clientStream?.Stream?.EndRead(ar) ?? 0;

                // A zero-length read means the client closed its side. The client is closed,
                // removed and disposed, and RaiseClientDisconnected also drops its buffer.
                if (n == 0) 
                {
                    clientStream?.Client?.Close();
                    PanelThreadHelper.Invoke((() => { Clients.Remove(clientStream); }));
                    clientStream?.Stream?.Dispose();
                    RaiseClientDisconnected(clientStream);
                    return;
                }

                byte[] readingBuffer;
                _readingBuffers.TryGetValue(clientStream, out readingBuffer);
                if (n > 0)
                {
                    // Handlers run before the next read is started, so the segment's bytes stay
                    // unchanged while they run; a handler that keeps them must copy them.
                    RaiseDataReceived(new ArraySegment<byte>(readingBuffer, 0, n), clientStream);
                    DataReceivedEx?.Invoke(this, new ArraySegment<byte>(readingBuffer, 0, n), clientStream);
                }
                // Stops re-arming once the server is closing or the client has dropped.
                if (!_isServerActual || !clientStream.Client.Connected)
                    return;

                clientStream?.Stream?.BeginRead(readingBuffer, 0, readingBuffer.Length, AsyncReadCallback, clientStream);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                // Any other read failure closes and removes the client and notifies subscribers.
                clientStream?.Client?.Close();
                PanelThreadHelper.Invoke((() => { Clients.Remove(clientStream); }));
                RaiseClientDisconnected(clientStream);
                EventsLogger.Error(this, ex, "{C910F91A-5E89-4CBE-998E-BC35AA51D92F}");
            }
        }


        public event Action<ArraySegment<byte>, ClientStream> DataReceived;
        public event Action<Server, ArraySegment<byte>, ClientStream> DataReceivedEx;

        protected virtual void RaiseDataReceived(ArraySegment<byte> data, ClientStream client)
        {
            DataReceived?.Invoke(data, client);
        }

        public event EventHandler OnStart;

        protected virtual void RaiseOnStart()
        {
            OnStart?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler OnStop;

        protected virtual void RaiseOnStop()
        {
            OnStop?.Invoke(this, EventArgs.Empty);
        }

        public event ClientEventHandler OnClientConnected;

        protected virtual void RaiseClientConnected(ClientStream clientstream)
        {
            EventsLogger.Info(this, $"Client {clientstream.Client.Client.RemoteEndPoint} connected.");
            OnClientConnected?.Invoke(this, clientstream);
        }

        public event ClientEventHandler OnClientDisconnected;

        protected virtual void RaiseClientDisconnected(ClientStream clientstream)
        {
            EventsLogger.Info(this, $"Client {clientstream?.Client} disconnected.");
            byte[] readingBuffers;
            // Drops the client's read buffer, so a client that later reconnects gets a fresh one.
            _readingBuffers.TryRemove(clientstream, out readingBuffers);
            OnClientDisconnected?.Invoke(this, clientstream);
        }
        
        public void Write(ArraySegment<byte> data, Func<ClientStream, bool> filter = null)
        {
            // Iterates over a snapshot, so removing a failed client during the loop does not break
            // enumeration. A null filter selects every client.
            foreach (var client in Clients.Where(c=> filter==null || filter(c)).ToArray())
            {

                try
                {
                    client?.Stream.Write(data.Array, data.Offset, data.Count);
                }
                catch (Exception ex)
                {
                    // A failed write closes the client and removes it from Clients.
                    client.Client.Close();
                    PanelThreadHelper.Invoke((() => { Clients.Remove(client); }));

                    EventsLogger.Error(this, ex, "{67758726-D5B5-4D24-8460-81F113EA6F78}");
                }
            }
        }

        public static string MaxClientsCountPropertyName = "MaxClientsCount";
        public int MaxClientsCount
        {
            get => _maxClientsCount;
            // Passes the stored property name to SetProperty for the change notification.
            set => SetProperty(ref _maxClientsCount, value, MaxClientsCountPropertyName);
        }
    }
}
