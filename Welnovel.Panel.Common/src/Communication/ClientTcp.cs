/*
 * Runs a TCP client that keeps itself connected. Open starts one guard thread, which checks once a
 * second and, when there is no live connection, creates a TcpClient, runs PrepareAction and waits
 * up to 1 s to connect. On success it raises Connected, starts an asynchronous read chain into
 * _readingBuffer, and starts a ClientWork thread that keeps handing the network stream to the
 * NeedData handlers. OpenSync makes a single attempt with a 100 ms wait. _sync guards creating and
 * replacing _client across the guard, Connect and CloseConnection. Close clears IsActual, which
 * stops the guard, the read chain and ClientWork.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Common.Communication
{
    public class ClientTcp : Client
    {
        private TcpClient _client;
        /// <summary>
        /// Shared by the read chain. Each callback starts the next read only after its handlers
        /// return, so one read per connection is outstanding at a time.
        /// </summary>
        private readonly byte[] _readingBuffer = new byte[10240];
        private readonly object _writeSync = new object();
        private IPAddress _ip = IPAddress.Loopback;
        private int _port;
        private readonly object _sync = new object();
        /// <summary>
        /// Non-null while a guard thread runs; Open uses it to avoid starting a second one.
        /// </summary>
        private Thread _guardThread;

        public ClientTcp(Action<Client> prepareAction)
            : base(prepareAction)
        {
        }

        private void AsyncReadCallback(IAsyncResult ar)
        {
            var resp = (ClientStream)ar.AsyncState;

            try
            {
                // A closed stream ends the read chain here, without raising anything.
                if (!resp.Stream.CanRead)
                    return;
                // EndRead returns the number of bytes read. Zero means the remote side closed the
                // connection.
                var n = resp.Stream.EndRead(ar);

                if (n > 0)
                {
                    try
                    {
                        // The stream wraps the shared buffer rather than a copy, and a new stream
                        // starts at position 0, so the first handler needs no reset.
                        using (MemoryStream packet = new MemoryStream(_readingBuffer))
                        {
                            packet.SetLength(n);
                            RaiseDataReceived(packet);
                            packet.Position = 0;
                            RaiseDataReceivedEx(packet);
                        }
                        RaiseDataReceived1(new ArraySegment<byte>(_readingBuffer, 0, n));
                        RaiseDataReceived2(new ArraySegment<byte>(_readingBuffer, 0, n));
                    }
                    catch (Exception ex)
                    {
                        EventsLogger.Error(this, ex, "{E9E4C199-7E79-4C48-91B2-07A2E16DD430}");
                    }
                }
                else
                {
                    EventsLogger.Info(this, "Получен пакет нулевой длины. Соединение будет закрыто.");
                    // CloseConnection raises Disconnected if the connection was live.
                    CloseConnection();
                    return;
                }

                // Re-arms the read only while the client is active and still connected; otherwise
                // the chain ends here.
                if (!IsActual || !(_client?.Connected ?? false))
                    return;
                resp.Stream.BeginRead(_readingBuffer, 0, _readingBuffer.Length, AsyncReadCallback, resp);
            }
            catch (Exception ex)
            {
                // Any read failure drops the connection, and the guard then reconnects within
                // about a second.
                EventsLogger.Error(this, ex, "{B9A83155-A256-4749-8753-F7DFD64B5217}");
                CloseConnection();
                RaiseDisconnected();
            }
        }

        public override bool Open()
        {
            EventsLogger.Info(this, "Открываю клиент {0}: {1}", Ip, Port);
            IsActual = true;


            // Calling Open again while a guard runs only sets IsActual, so at most one guard
            // thread is started from here.
            if (_guardThread == null)
            {
                _guardThread = PanelThreadHelper.StartThread(GuardConnection, $"GuardConnection {DateTime.Now} - {Guid.NewGuid():N}");
            }
            
            // Returns true at once; the connection itself is made later on the guard thread.
            return true;
        }

        

        public override bool OpenSync()
        {
            // Sets IsActual so Connect proceeds, but starts no guard thread, so a dropped
            // connection is not reopened.
            IsActual = true;
            return Connect();
        }

        public override void Refresh()
        {
            // Drops the current connection; a running guard reconnects within about a second.
            CloseConnection();
        }

        public override bool IsConnected
        {
            get
            {
                // Takes a local copy, because other threads can set _client to null at any moment.
                var c = _client;
                return c != null && c.Connected;
            }
        }

        public override void Close()
        {
            base.Close();
            EventsLogger.Info(this, "Закрываю клиент {0}", Ip);
            // Cleared before CloseConnection, so the read callback and the guard see the client as
            // inactive and do not reconnect.
            IsActual = false;
            CloseConnection();
        }

        public override void Write(byte[] data)
        {
            Write(new ArraySegment<byte>(data, 0, data.Length));
        }

        public override void Write(ArraySegment<byte> data)
        {
            // Write failures are logged, not thrown, and no connection or no array drops the data
            // silently.
            try
            {
                var c = _client;
                if (c == null || !c.Connected)
                    return;
                if (data.Array == null) 
                    return;

                lock (_writeSync)
                {
                    c.GetStream().Write(data.Array, data.Offset, data.Count);
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{1fbc8b1c-ac23-4736-9f05-86b2f1366389}");
            }


        }


        protected override string GetConnectionInfo()
        {
            return $"{Ip}:{Port}";
        }

        private void CloseConnection()
        {
            // Read before disposing, so Disconnected is raised only if a live connection existed.
            // A second call therefore raises nothing.
            var oldIsconnected = IsConnected;
            EventsLogger.Debug(this, "CloseConnection+");
            // Holds the same lock as Connect and the guard, so the client is not disposed halfway
            // through a connect attempt.
            lock (_sync)
            {
                if (_client != null)
                    _client.Dispose();
                _client = null;
            }
            EventsLogger.Info(this, $"Принудительное отключение от {Ip}:{Port}.");

            if (oldIsconnected)
                RaiseDisconnected();
            EventsLogger.Debug(this, "CloseConnection-");

        }

        
        public IPAddress Ip
        {
            get => _ip;
            // New values take effect at the next connect attempt, which reads Ip and Port when
            // calling BeginConnect.
            set => SetProperty(ref _ip, value);
        }

        public int Port
        {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        private void ClientWork()
        {
            // Polls every 1 ms. It stops when IsActual clears, when the client it saw is gone or
            // disconnected, or when both NeedData handlers return false; the single & runs both
            // every time.
            while (IsActual)
            {
                TcpClient c = _client;
                Thread.Sleep(1);
                if (c == null || !c.Connected)
                    return;

                try
                {
                    var stream = c.GetStream();
                    if (!RaiseNeedData(stream) & !RaiseNeedDataEx(stream)) 
                        return;
                }
                catch (Exception ex)
                {
                    // A handler exception is logged and the loop keeps going.
                    EventsLogger.Error(this, ex, "{69B984D6-94AE-4CFF-A5DA-C39A64DDF562}");
                }
            }
        }

        public IPEndPoint GetRemoteEndPoint()
        {
            var client = _client;
            // Returns null when there is no client or no socket.
            if (client == null)
                return null;

            var socket = client.Client;
            if (socket == null)
                return null;

            return socket.RemoteEndPoint as IPEndPoint;
        }

        public IPEndPoint GetLocalEndPoint()
        {

            var client = _client;
            if (client == null)
                return null;

            var socket = client.Client;
            if (socket == null)
                return null;

            return socket.LocalEndPoint as IPEndPoint;
        }

        private bool Connect()
        {
            // IsActual is checked here and again inside the lock, because Close can run between
            // the two checks.
            if (!IsActual)
                return false;
            var oldClient = _client;
            // An already live connection counts as success, and no new client is made.
            if (oldClient != null && oldClient.Connected)
            {
                return true;
            }
            lock (_sync)
            {
                if (!IsActual)
                    return false;
                if (_client == null)
                {
                    CerateClient();
                }

                try
                {

                    try
                    {
                        // A failing PrepareAction is logged, and the connect attempt goes ahead
                        // anyway.
                        PrepareAction?.Invoke(this);
                    }
                    catch (Exception ex)
                    {
                        EventsLogger.Error(this, ex, "{7d0c2331-5f4b-4097-a4f8-dabf16ba52b7}");
                    }

                    // Waits only 100 ms. A host that takes 150 ms to accept fails here, while the
                    // guard's 1000 ms wait would reach it. A true result means only that the
                    // attempt finished; a refused connect also finishes, which is why Connected is
                    // checked below.
                    if (!_client.BeginConnect(Ip, Port, null, null).AsyncWaitHandle.WaitOne(100))
                    {
                        _client.Dispose();
                        _client = null;
                        RaiseConnectionFailed();
                        return false;
                    }

                }
                catch (SocketException)
                {
                    EventsLogger.Info(this, $"Не удалось подключиться к {Ip}:{Port}.");
                }
                catch (Exception ex)
                {
                    EventsLogger.Error(this, ex, "{AA56BE9B-DB80-45EB-9443-E730BA27A6EA}");
                }


                // Connected is true only if the attempt finished and succeeded within the wait.
                if (_client != null && _client.Connected)
                {
                    RaiseConnected();
                    var resp = new ClientStream(_client);
                    try
                    {
                        resp.Stream.BeginRead(_readingBuffer, 0, _readingBuffer.Length, AsyncReadCallback, resp);
                    }
                    catch (Exception ex)
                    {
                        EventsLogger.Error(this, ex, "{F5EC09B2-F6E7-4645-AFB3-4845AC0C7C4F}");
                        return false;
                    }

                    // Outgoing data runs on its own thread for each successful connection.
                    PanelThreadHelper.StartThread(ClientWork, "OutDataProcessing");
                    EventsLogger.Info(this, $"Подключился к {Ip}:{Port}.");
                    return true;
                }

                // Any failed attempt disposes the client, so the next attempt starts from a fresh
                // TcpClient.
                if (_client != null)
                    _client.Dispose();
                _client = null;

            }
            return false;
        }

        void GuardConnection()
        {
            while (IsActual)
            {
                
                // One-second pause between checks. A timed-out attempt adds its own 1 s wait, so
                // retries against a silent host come about every 2 s.
                if (IsActual) Thread.Sleep(1000);
                TcpClient c = _client;
                // Works on a snapshot, then re-checks IsActual under _sync before touching
                // _client.
                if (c == null || !c.Connected)
                {
                    lock (_sync)
                    {
                        if (!IsActual) 
                            break;

                        if (_client == null)
                        {
                            CerateClient();
                        }

                        try
                        {
                            try
                            {
                                PrepareAction?.Invoke(this);
                            }
                            catch (Exception ex)
                            {
                                EventsLogger.Error(this, ex, "{7d0c2331-5f4b-4097-a4f8-dabf16ba52b7}");
                            }

                            if (!_client.BeginConnect(Ip, Port, null, null).AsyncWaitHandle.WaitOne(1000))
                            {
                                _client.Dispose();
                                _client = null;
                                RaiseConnectionFailed();
                                // The continue returns to the loop head, where the 1 s pause runs
                                // before the next attempt.
                                continue;
                            }
                        }
                        catch (SocketException)
                        {
                            EventsLogger.Info(this, $"Не удалось подключиться к {Ip}:{Port}.");
                        }
                        catch (Exception ex)
                        {
                            EventsLogger.Error(this, ex, "{AA56BE9B-DB80-45EB-9443-E730BA27A6EA}");
                        }

                        if (_client != null && _client.Connected)
                        {
                            RaiseConnected();
                            var resp = new ClientStream(_client);
                            try
                            {
                                resp.Stream.BeginRead(_readingBuffer, 0, _readingBuffer.Length, AsyncReadCallback, resp);
                            }
                            catch (Exception ex)
                            {
                                EventsLogger.Error(this, ex, "{F5EC09B2-F6E7-4645-AFB3-4845AC0C7C4F}");
                                continue;
                            }

                            PanelThreadHelper.StartThread(ClientWork, "OutDataProcessing");
                            EventsLogger.Info(this, $"Подключился к {Ip}:{Port}.");
                            // After a success the guard keeps checking every second and reconnects
                            // if the link drops.
                            continue;
                        }

                        if (_client != null)
                            _client.Dispose();
                        _client = null;

                    }
                }
            }
            // Cleared on exit, so a later Open starts a new guard thread.
            _guardThread = null;
        }

        void CerateClient()
        {
            // Sets a receive buffer of 20 * 1024 * 1024 = 20971520 bytes on every new client.
            _client = new TcpClient { ReceiveBufferSize = 20 * 1024 * 1024 };
        }


    }
}
