/*
 * Accepts TCP clients and turns each completed socket read into a packet event whose reply is
 * written back to the same socket. TcpConnection.WorkCycle blocks on AcceptTcpClient and builds a
 * ModBusTcpClient, passing OpenClient so the client is subscribed and registered in _clients
 * before its first BeginRead is posted. Each client copies the bytes it read, raises
 * OnReceivePacket with a MemoryStream for the reply, sends whatever was written, then posts the
 * next read. TcpConnection forwards every client's packet under one lock to InvokeOnReceivePacket,
 * and routes disconnects to CloseClient, which unsubscribes, closes and forgets the client. A
 * request split over two reads, or two requests in one read, are delivered exactly as the reads
 * came in.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Welnovel.ModBus.Helpers;
using Welnovel.Converter.Logger;

namespace Welnovel.ModBus
{
    /// <summary>
    /// One accepted TCP client, read asynchronously into a fixed 10240-byte buffer; each completed
    /// read is handed on as one packet.
    /// </summary>
    public class ModBusTcpClient
    {
        /// <summary>
        /// Set to null by Close; the null check in Close relies on it, so it must not be reassigned
        /// elsewhere.
        /// </summary>
        private TcpClient _tcpClient;
        /// <summary>
        /// Guards both the read callback and Close; the lock is reentrant, so Close called from
        /// inside DataReceived takes it again without blocking.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Reused by every BeginRead, so one packet is at most 10240 bytes.
        /// </summary>
        private readonly byte[] _buffer = new byte[10240];

        /// <summary>
        /// With no beforeRead, subscribers can only attach after reading has begun, so a packet or
        /// disconnect arriving first is raised with nobody listening.
        /// </summary>
        public ModBusTcpClient(TcpClient tcpClient) : this(tcpClient, null)
        {
        }

        internal ModBusTcpClient(TcpClient tcpClient, Action<ModBusTcpClient> beforeRead)
        {
            _tcpClient = tcpClient;

            // Reading starts in the constructor; beforeRead runs first so the owner can
            // subscribe to the events before any packet or disconnect arrives.
            EventsLogger.Info(this, $"Клиент {((IPEndPoint) _tcpClient.Client.RemoteEndPoint).Address} подключился.");

            NetworkStream networkStream = _tcpClient.GetStream();
            if (beforeRead != null)
            {
                beforeRead(this);
            }

            // The stream travels as the async state so DataReceived can call EndRead on it and
            // write the reply to it.
            networkStream.BeginRead(_buffer, 0, _buffer.Length, DataReceived, networkStream);
        }

        private void DataReceived(IAsyncResult ar)
        {
            lock (_sync)
            {
                try
                {
                    var networkStream = ar.AsyncState as NetworkStream;
                    // EndRead returns 0 once the remote side has closed; a failure here goes to
                    // the catch below.
                    var count = networkStream.EndRead(ar);

                    // client is down
                    if (count == 0)
                    {
                        // The endpoint is read before Close, because Close sets _tcpClient to
                        // null.
                        EventsLogger.Info(this, $"Клиент {((IPEndPoint) _tcpClient.Client.RemoteEndPoint).Address} отключился.");
                        // Close runs before the event, so when a subscriber such as
                        // TcpConnection.CloseClient calls Close again it simply returns.
                        Close();
                        RaiseOnDisconnected();
                        return;
                    }

                    // Copied out because the buffer is reused by the next BeginRead.
                    byte[] td = _buffer.Take(count).ToArray();

                    using (MemoryStream ms = new MemoryStream())
                    {
                        // Handlers write their reply into ms; it is sent only after every handler
                        // has returned, and nothing is sent if they wrote nothing.
                        RaiseOnReceivePacket(new ConnectionReceivePacketEventArgs(count, td, ms));

                        if (ms.Length != 0)
                        {
                            ms.Position = 0;
                            ms.CopyTo(networkStream);
                        }
                    }

                    // Next read is posted only after the reply went out, so replies follow request
                    // order.
                    networkStream.BeginRead(_buffer, 0, _buffer.Length, DataReceived, networkStream);
                }
                catch (Exception ex)
                {
                    EventsLogger.Error(this, ex, "{9D6AC82C-2894-4D74-B8DF-6B283F8B473D}");
                    // Any failure in EndRead, a handler or the write ends this client: no further
                    // read is posted.
                    Close();
                    RaiseOnDisconnected();
                }
            }
        }

        /// <summary>
        /// Safe to call more than once; after the first call _tcpClient is null and further calls
        /// return.
        /// </summary>
        public void Close()
        {
            lock (_sync)
            {
                try
                {
                    if (_tcpClient == null)
                    {
                        return;
                    }

                    _tcpClient.Close();
                    _tcpClient = null;
                }
                catch (Exception ex)
                {
                    EventsLogger.Error(this, ex, "{87EA7902-3136-438F-835F-49E1F50860C6}");
                }
            }
        }

        private void Work(object state)
        {
            byte[] buffer = new byte[2560];

            if (_tcpClient.Connected)
            {
                using (NetworkStream networkStream = _tcpClient.GetStream())
                {
                    try
                    {
                        int count;

                        // Blocking counterpart of DataReceived with its own 2560-byte buffer; the
                        // loop stops when Read returns 0 or the client is closed or no longer
                        // connected.
                        while (_tcpClient != null && _tcpClient.Connected && (count = networkStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                                lock (_sync)
                                {
                                    byte[] td = buffer.Take(count).ToArray();

                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        if (count > 0)
                                        {
                                            RaiseOnReceivePacket(new ConnectionReceivePacketEventArgs(count, td, ms));
                                        }
                                        else
                                        {
                                            // client is down
                                            Close();
                                            return;
                                        }

                                        // An empty reply stream means nothing is written and the
                                        // loop reads the next packet.
                                        if (ms.Length == 0)
                                        {
                                            continue;
                                        }

                                        ms.Position = 0;
                                        ms.CopyTo(networkStream);
                                    }
                                }

                        }

                            EventsLogger.Info(this, $"Клиент {((IPEndPoint) _tcpClient.Client.RemoteEndPoint).Address} отключился.");
                            RaiseOnDisconnected();
                    }
                    catch (Exception ex)
                    {
                        EventsLogger.Error(this, ex, ((IPEndPoint) _tcpClient.Client.RemoteEndPoint).Address.ToString());
                        RaiseOnDisconnected();
                    }
                }
            }
            else
            {
                // A client that is already disconnected is closed here without raising
                // OnDisconnected.
                _tcpClient.Close();
            }
        }

        /// <summary>
        /// Raised after a zero-byte read or any exception in the read callback; subscribers run on
        /// the completion thread while _sync is held.
        /// </summary>
        public event EventHandler OnDisconnected;

        protected virtual void RaiseOnDisconnected()
        {
            if (OnDisconnected != null)
            {
                OnDisconnected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handlers get the received bytes and a stream for the reply; what they write is sent
        /// after all of them return.
        /// </summary>
        public event ConnectionReceivePacketEventHandler OnReceivePacket;

        public void RaiseOnReceivePacket(ConnectionReceivePacketEventArgs eventargs)
        {
            if (OnReceivePacket != null)
            {
                OnReceivePacket(this, eventargs);
            }
        }

        /// <summary>
        /// TcpConnection treats this event exactly like OnDisconnected.
        /// </summary>
        public event EventHandler OnClientBroken;

        public void RaiseOnClientBroken(EventArgs e)
        {
            EventHandler handler = OnClientBroken;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>
    /// TCP listener: every accepted client is tracked in _clients and its packets are forwarded
    /// under one lock to OnReceivePacket.
    /// </summary>
    public class TcpConnection : ConnectionBase
    {
        private TcpListener _server;
        private readonly IPAddress _ip;
        private readonly int _port;
        /// <summary>
        /// Keeps accepted clients reachable and lets Close find them; the string value is only a
        /// status marker.
        /// </summary>
        private readonly ConcurrentDictionary<ModBusTcpClient, string> _clients = new ConcurrentDictionary<ModBusTcpClient, string>();

        public TcpConnection(IPAddress ip, int port)
        {
            _ip = ip;
            _port = port;
        }

        /// <summary>
        /// Returns false and logs when the listener cannot start, for example when the port is
        /// already bound.
        /// </summary>
        protected override bool OpenConnection()
        {
            bool result = false;

            try
            {
                _server = new TcpListener(_ip, _port);
                _server.Start();

                StartServer();

                result = true;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "");
            }

            return result;

        }

        public override bool Close()
        {
            // Iterating Keys of a ConcurrentDictionary works on a snapshot, so CloseClient may
            // remove entries during the loop.
            foreach (var client in _clients.Keys)
            {
                CloseClient(client);
            }

            // Empties whatever remains after the loop.
            _clients.Clear();

            if (_server != null)
            {
                // Stopping the listener makes a blocked AcceptTcpClient in WorkCycle throw.
                _server.Stop();
            }

            return true;
        }

        /// <summary>
        /// Unsubscribing before Close keeps this client's disconnect event from calling back into
        /// CloseClient.
        /// </summary>
        private void CloseClient(ModBusTcpClient client)
        {
            if (client == null)
            {
                return;
            }

            client.OnReceivePacket -= OnClientReceivePacket;
            client.OnClientBroken -= OnClientBroken;
            client.OnDisconnected -= OnClientBroken;
            client.Close();

            string onlineStatus;
            // TryRemove tolerates a client that is already gone, as when Close's loop and a
            // disconnect event both reach it.
            _clients.TryRemove(client, out onlineStatus);
        }

        private void OpenClient(ModBusTcpClient client)
        {
            // Called from the client's constructor before its first read, so no packet can be
            // missed.
            client.OnReceivePacket += OnClientReceivePacket;
            client.OnClientBroken += OnClientBroken;
            client.OnDisconnected += OnClientBroken;

            // The indexer adds or overwrites, so registering twice keeps one entry.
            _clients[client] = "Online";
        }

        private void OnClientBroken(object sender, EventArgs e)
        {
            // A sender that is not a ModBusTcpClient becomes null, which CloseClient ignores.
            ModBusTcpClient client = sender as ModBusTcpClient;
            CloseClient(client);
        }

        /// <summary>
        /// The base class is disposed first, then every client and the listener are closed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Close();

            if (_server != null)
            {
                _server.Stop();
            }
        }

        /// <summary>
        /// AcceptTcpClient blocks until a client connects; the new client stays alive through its
        /// registration in _clients, not through this local.
        /// </summary>
        protected override void WorkCycle()
        {
            // Создаем нового клиента.
            ModBusTcpClient client = new ModBusTcpClient(_server.AcceptTcpClient(), OpenClient);
        }

        /// <summary>
        /// Locking on the connection serialises packets from all clients, so subscribers never see
        /// two at once; the calling client writes the reply only after this returns.
        /// </summary>
        private void OnClientReceivePacket(object sender, ConnectionReceivePacketEventArgs eventargs)
        {
            // Lets only one client's packet through to subscribers at a time.
            lock(this)
            {
                InvokeOnReceivePacket(eventargs);
            }
        }
    }
}
