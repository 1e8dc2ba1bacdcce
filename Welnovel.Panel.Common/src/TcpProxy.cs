/*
 * Forwards TCP connections: it listens on all local interfaces at ListenPort and, for each
 * accepted client, opens a new connection to TargetHost:TargetPort. Bytes are then copied both
 * ways until either side closes. Start blocks its caller in the accept loop until Stop closes the
 * listener. Each client gets a background thread, which runs one background copy thread per
 * direction.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Converter.Logger;

/// <summary>
/// Простой TCP-прокси: принимает подключения на одном порту
/// и транслирует их на другой (host:targetPort).
/// </summary>
public class TcpProxy
{
    private readonly TcpListener _listener;

    public bool IsRunning { get; private set; }
    public int ListenPort { get; }
    public string TargetHost { get; }
    public int TargetPort { get; }

    public TcpProxy(int listenPort, string targetHost, int targetPort)
    {
        _listener = new TcpListener(IPAddress.Any, listenPort);
        ListenPort = listenPort;
        TargetHost = targetHost;
        TargetPort = targetPort;
    }

    /// <summary>
    /// Запускает прокси. Для каждого подключения создаёт два потока:
    /// клиент -> цель и цель -> клиент.
    /// </summary>
    public void Start()
    {
        IsRunning = true;
        _listener.Start();
        EventsLogger.Info(this,
            $"TCP Proxy запущен: слушает :{((IPEndPoint)_listener.LocalEndpoint).Port}, " +
            $"проксирует на {TargetHost}:{TargetPort}");

        // Stop clears IsRunning and stops the listener, which makes the blocked AcceptTcpClient
        // throw, and either caught exception ends the loop. A SocketException while IsRunning is
        // still true propagates out of Start.
        while (IsRunning)
        {
            try
            {
                var client = _listener.AcceptTcpClient();
                var thread = new Thread(() => HandleClient(client)) { IsBackground = true };
                thread.Start();
            }
            catch (ObjectDisposedException)
            {
                break;
            }
            catch (SocketException) when (!IsRunning)
            {
                break;
            }
        }
    }

    public void Stop()
    {
        IsRunning = false;
        _listener.Stop();
    }

    private void HandleClient(TcpClient client)
    {
        TcpClient upstream = null;
        try
        {
            using (client)
            using (var clientStream = client.GetStream())
            {
                // If Connect fails, the exception is logged, the finally closes the half-made
                // upstream client, and the using disposes the accepted client.
                upstream = new TcpClient();
                upstream.Connect(TargetHost, TargetPort);

                using (var upstreamStream = upstream.GetStream())
                {
                    // Whichever copy returns first closes both sockets, so the other one's blocked
                    // read ends too.
                    var t1 = new Thread(() =>
                    {
                        CopyStream(clientStream, upstreamStream);
                        upstream.Close();
                        client.Close();
                    }) { IsBackground = true };
                    var t2 = new Thread(() =>
                    {
                        CopyStream(upstreamStream, clientStream);
                        upstream.Close();
                        client.Close();
                    }) { IsBackground = true };
                    t1.Start();
                    t2.Start();
                    // Joining both copies keeps the streams alive until each direction has
                    // finished, since leaving this block disposes them.
                    t1.Join();
                    t2.Join();
                }
            }
        }
        catch (Exception ex)
        {
            EventsLogger.Error(this, ex, "{AD5C0B3E-51BC-4CEF-8C5D-782FEC02313A}");
        }
        finally
        {
            upstream?.Close();
        }
    }

    /// <summary>
    /// Relays in 4096-byte chunks and flushes each one. It returns when the source reports end of
    /// stream or when a read or write fails, such as after the other direction has closed the
    /// sockets.
    /// </summary>
    private static void CopyStream(System.IO.Stream src, System.IO.Stream dst)
    {
        var buf = new byte[4096];
        try
        {
            int n;
            while ((n = src.Read(buf, 0, buf.Length)) > 0)
            {
                dst.Write(buf, 0, n);
                dst.Flush();
            }
        }
        catch
        {
        }
    }
}
