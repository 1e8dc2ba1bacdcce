/*
 * Hosts a TCP listener that accepts clients on a background task, reads each one asynchronously
 * into a per-client buffer and broadcasts writes to them. Open starts the listener and the accept
 * loop, ConnectionWork admits clients up to MaxClientsCount and starts their read chain,
 * AsyncReadCallback raises data events and rearms itself until the peer closes or fails, and Close
 * stops everything. Clients is changed through ModBusThreadHelper.Invoke, so with a UI dispatcher
 * the collection is touched only on that thread, while _readingBuffers is shared between the
 * accept task and the read callbacks.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Converter.Logger;

namespace Welnovel.ModBus.Helpers
{
    [Serializable]
    public class Server : NotifyPropertyChanged, IDisposable
    {
        private TcpListenerEx _server;
        private Task _connectionTask;
        /// <summary>
        /// Ip and Port are read only in Open, so changing them takes effect on the next Open.
        /// </summary>
        private IPAddress _ip = IPAddress.Any;
        private int _port = 2010;
        private bool _isServerActual = true;
        private readonly ObservableCollection<ClientStream> _clients = new ObservableCollection<ClientStream>();

        private readonly ConcurrentDictionary<ClientStream, byte[]> _readingBuffers =
            new ConcurrentDictionary<ClientStream, byte[]>();

        public static string MaxClientsCountPropertyName = "MaxClientsCount";
        private int _maxClientsCount = 100;

        public void Open()
        {
            _isServerActual = true;
            try
            {
                // A start failure, such as the port already being in use, is logged and no accept
                // task runs.
                _server = new TcpListenerEx(Ip, Port);
                _server.Start();
                _connectionTask = new Task(() => ConnectionWork());
                _connectionTask.Start();
            }
            catch (Exception exc)
            {
                EventsLogger.Error(this, exc, "{B73F66D6-03E3-4807-8DA8-B882E4211A35}");
            }
            RaisePropertyChanged("IsWorking");
            EventsLogger.Info(this, string.Format("Server started {0}:{1}", Ip, Port));
        }

        public ObservableCollection<ClientStream> Clients
        {
            get { return _clients; }
        }

        public void Close()
        {
            _isServerActual = false;
            if (_server == null)
                return;
            // A snapshot, as a closed client's read callback removes it from Clients.
            foreach (ClientStream stream in Clients.ToArray())
                if (stream != null) stream.Client.Close();
            // Done through the dispatcher, like every other change to Clients.
            ModBusThreadHelper.Invoke(() => Clients.Clear());
            // Stopping the listener makes the blocked AcceptTcpClient throw SocketException with
            // Interrupted, which ConnectionWork treats as the signal to return.
            _server.Stop();
            RaisePropertyChanged("IsWorking");
            EventsLogger.Info(this, string.Format("Server closed {0}:{1}", Ip, Port));
        }

        public IPAddress Ip
        {
            get { return _ip; }
            set { SetProperty(ref _ip, value, "Ip"); }
        }

        public int Port
        {
            get { return _port; }
            set { SetProperty(ref _port, value, "Port"); }
        }

        public void Dispose()
        {
            Close();
        }

        public bool IsWorking
        {
            get { return _server != null && _server.Active; }
        }

        /// <summary>
        /// Each pass blocks in AcceptTcpClient; errors other than Interrupted are logged and the
        /// loop keeps accepting while _isServerActual holds.
        /// </summary>
        private void ConnectionWork()
        {
            while (_isServerActual)
                try
                {
                    var clientStream = new ClientStream(_server.AcceptTcpClient());
                    // At the limit, e.g. 100 connected with MaxClientsCount 100, the new
                    // connection's stream is disposed and it never enters Clients or raises
                    // events.
                    if (_clients.Count >= MaxClientsCount)
                    {
                        EventsLogger.Debug(this,string.Format("Max clients count({0}) == clients count({1})",MaxClientsCount, _clients.Count));
                        EventsLogger.Debug(this, string.Format("Не могу подключить клиента {0}",
                            clientStream.Client.Client.RemoteEndPoint));
                        clientStream.Stream.Write(new byte[0], 0, 0);
                        clientStream.Stream.Dispose();
                        continue;
                    }

                    ModBusThreadHelper.Invoke(() => Clients.Add(clientStream));
                    RaiseClientConnected(clientStream);
                    // One 10000-byte buffer per client, reused by every read for that client and
                    // dropped in RaiseClientDisconnected.
                    var buffer = _readingBuffers.GetOrAdd(clientStream, stream => new byte[10000]);
                    // The ClientStream is passed as the async state, which is how
                    // AsyncReadCallback finds the client and its buffer.
                    clientStream.Stream.BeginRead(buffer, 0, buffer.Length, AsyncReadCallback, clientStream);
                }
                catch (SocketException ex)
                {
                    if (ex.SocketErrorCode == SocketError.Interrupted)
                        return;
                    EventsLogger.Error(this, ex, "{E47B3F28-48E8-4912-9D2C-54FB38F72632}");
                }
                catch (Exception ex)
                {
                    EventsLogger.Error(this, ex, "{E47B3F28-48E8-4912-9D2C-54FB38F72632}");
                }
        }

        private void AsyncReadCallback(IAsyncResult ar)
        {
            var client = ar.AsyncState as ClientStream;
            if (client == null)
                return;
            try
            {
                int length;
                // A zero-byte EndRead means the peer closed its side, so the client is closed,
                // removed, disposed and reported disconnected.
                if ((length = client?.Stream?.EndRead(ar) ?? 0) == 0)
                {
                    client?.Client?.Close();
                    ModBusThreadHelper.Invoke(() => Clients.Remove(client));
                    client?.Stream?.Dispose();
                    RaiseClientDisconnected(client);
                    return;
                }
                byte[] buffer;
                _readingBuffers.TryGetValue(client, out buffer);
                if (length > 0)
                {
                    // The segment views the shared buffer that the next BeginRead overwrites, so
                    // handlers must copy any bytes they keep past the call; both events run on the
                    // read callback's thread.
                    var arraySegment = new ArraySegment<byte>(buffer, 0, length);
                    RaiseDataReceived(arraySegment, client);
                    if (DataReceivedEx != null)
                        DataReceivedEx(this, arraySegment, client);
                }
                // Stops rearming once Close has run or the socket reports disconnected, which ends
                // this client's read chain.
                if (!_isServerActual || !client.Client.Connected)
                    return;
                client?.Stream?.BeginRead(buffer, 0, buffer.Length, AsyncReadCallback, client);
            }
            catch (Exception exc)
            {
                // Any failure, including EndRead on a socket closed by Close or Write, drops the
                // client the same way as a normal disconnect.
                client?.Client?.Close();
                ModBusThreadHelper.Invoke(() => Clients.Remove(client));
                RaiseClientDisconnected(client);
                EventsLogger.Error(this, exc, "{2626978D-74D9-46DF-BB3D-5CCBA31EF68E}");
            }
        }

        public event Action<ArraySegment<byte>, ClientStream> DataReceived;
        public event Action<Server, ArraySegment<byte>, ClientStream> DataReceivedEx;

        protected virtual void RaiseDataReceived(ArraySegment<byte> data, ClientStream client)
        {
            if (DataReceived != null)
                DataReceived(data, client);
        }

        public event EventHandler OnStart;

        protected virtual void RaiseOnStart()
        {
            if (OnStart != null)
                OnStart(this, EventArgs.Empty);
        }

        public event EventHandler OnStop;

        protected virtual void RaiseOnStop()
        {
            if (OnStop != null)
                OnStop(this, EventArgs.Empty);
        }

        public event ClientEventHandler OnClientConnected;

        protected virtual void RaiseClientConnected(ClientStream clientstream)
        {
            EventsLogger.Info(this, string.Format("Client {0} connected.", clientstream.Client.Client.RemoteEndPoint));
            if (OnClientConnected != null)
                OnClientConnected(this, clientstream);
        }

        public event ClientEventHandler OnClientDisconnected;

        /// <summary>
        /// Removes the client's reading buffer, then notifies handlers.
        /// </summary>
        protected virtual void RaiseClientDisconnected(ClientStream clientstream)
        {
            EventsLogger.Info(this, string.Format("Client {0} disconnected.", clientstream?.Client));
            byte[] o;
            _readingBuffers.TryRemove(clientstream, out o);
            ClientEventHandler eventHandler = OnClientDisconnected;
            if (eventHandler != null)
                eventHandler(this, clientstream);
        }

        /// <summary>
        /// Sends the same bytes synchronously to a snapshot of the clients that pass filter, or to
        /// all when filter is null; e.g. filter c =&gt; c == target sends to one. A client whose
        /// write throws is closed and removed, while the rest still receive the data.
        /// </summary>
        public void Write(ArraySegment<byte> data, Func<ClientStream, bool> filter = null)
        {
            foreach (var client in Clients.Where(c => filter == null || filter(c)).ToArray())
                try
                {
                    client?.Stream.Write(data.Array, data.Offset, data.Count);
                }
                catch (Exception exc)
                {
                    client.Client.Close();
                    var stream = client;
                    ModBusThreadHelper.Invoke(() => Clients.Remove(stream));
                    EventsLogger.Error(this, exc, "{67758726-D5B5-4D24-8460-81F113EA6F78}");
                }
        }

        /// <summary>
        /// Checked only when a new connection is accepted; lowering it does not disconnect clients
        /// already in Clients.
        /// </summary>
        public int MaxClientsCount
        {
            get { return _maxClientsCount; }
            set { SetProperty(ref _maxClientsCount, value, MaxClientsCountPropertyName); }
        }
    }
}
