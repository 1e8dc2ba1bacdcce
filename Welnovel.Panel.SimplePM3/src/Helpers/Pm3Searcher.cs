using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Converter.Logger;
using Welnovel.MoxaManagement;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.CommonPM3;
using Welnovel.UsrManagement;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    public static class Pm3Searcher
    {
        /// <summary>
        /// Milliseconds the UDP sockets stay open after Search sends its probes; replies arriving
        /// later are not reported.
        /// </summary>
        private const int ReceiveTimeout = 3000;

        private const int MulticastPort = 2011;

        private const int Pm21Port = 4001;

        private static readonly object Sync = new object();

        private const string TextMessage = "Hello, Mozg!";

        private static readonly byte[] Message = Encoding.ASCII.GetBytes(TextMessage);

        private static readonly CommandSerializer Serializer = new CommandSerializer();

        /// <summary>
        /// Shared by all searches: Search sets it, the timer work item clears it ReceiveTimeout ms
        /// later, and ReceiveCallBack ignores completions while it is false.
        /// </summary>
        private static bool IsActual;

        private const string GcDeviceId = "C";

        private const string LcDeviceId = "LC";

        private const string MsdDeviceId = "MSD";

        private const string VcDeviceId = "VC";

        /// <summary>
        /// Template for the unicast sweep; Search overwrites its third and fourth bytes to build
        /// each target address.
        /// </summary>
        private static readonly byte[] WelnovelSubNet = { 192, 168, 55, 0 };
        
        public static void Search(Action<ConnectionParameters> findedAction, DeviceType deviceFilter = DeviceType.All, bool skip55 = false)
        {
            IsActual = true;
            SearchPm21(findedAction);
            var localIps = NetworkInterface.GetAllNetworkInterfaces()
                                   .SelectMany(a => a.GetIPProperties().UnicastAddresses)
                                   .Where(addr => addr.Address.AddressFamily == AddressFamily.InterNetwork)
                                   .Select(a => a.Address).ToArray();
            try
            {
                var clients = new List<UdpClient>();
                if (!skip55)
                {
                    for (var i = 0; i < 2; i++)
                    {
                        // WelnovelSubNet is a shared static array changed in place, so concurrent
                        // searches can overwrite each other's target addresses.
                        WelnovelSubNet[2] = (byte)(54 + i);
                        for (byte subnet = 1; subnet < 255; subnet++)
                        {
                            var wakeOnLan = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
                            clients.Add(wakeOnLan);
                            // The SearchBundle carries this socket, the callback and the filter
                            // into ReceiveCallBack.
                            wakeOnLan.BeginReceive(ReceiveCallBack, new SearchBundle { Client = wakeOnLan, FindedAction = findedAction, DeviceFilter = deviceFilter });
                            
                            WelnovelSubNet[3] = subnet;
                            var newAddress = new IPAddress(WelnovelSubNet);
                            var remoteEndPoint = new IPEndPoint(newAddress, MulticastPort);
                            wakeOnLan.Send(Message, Message.Length, remoteEndPoint);
                        }
                    }
                }
                foreach (var localIp in new[] { IPAddress.Any })
                {
                    EventsLogger.Debug("PM3Searcher", string.Format("Старт поиска на интерфейсе: {0}", localIp));

                    var endpoint = new IPEndPoint(IPAddress.Broadcast, MulticastPort);
                    var wakeOnLan = new UdpClient(new IPEndPoint(localIp, 0)) {EnableBroadcast = true};
                    clients.Add(wakeOnLan);
                    wakeOnLan.BeginReceive(ReceiveCallBack, new SearchBundle { Client = wakeOnLan, FindedAction = findedAction, DeviceFilter = deviceFilter });
                    
                    wakeOnLan.Send(Message, Message.Length, endpoint);
                }
                // After ReceiveTimeout a pooled work item clears IsActual and disposes each
                // socket, so pending receives end and ReceiveCallBack stops re-arming them.
                PanelThreadHelper.QueueUserWorkItem(() =>
                {
                    Thread.Sleep(ReceiveTimeout);
                    IsActual = false;
                    foreach (var c in clients)
                    {
                        c.Client.Dispose();
                    }
                });
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Handles one completed receive for one search socket and re-arms it, so a socket keeps
        /// taking replies until it is disposed. Only a datagram whose first byte is 0xC0 is parsed;
        /// any other datagram is skipped and listening resumes.
        /// </summary>
        private static void ReceiveCallBack(IAsyncResult ar)
        {
            if (!IsActual)
            {
                return;
            }
            // A single lock covers all sockets, so replies are parsed and findedAction is invoked
            // one at a time from this path.
            lock (Sync)
            {
                try
                {
                    var bundle = (SearchBundle)ar.AsyncState;
                    var client = bundle.Client;
                    if (client.Client == null)
                    {
                        return;
                    }
                    var ep = (IPEndPoint) client.Client.LocalEndPoint;
                    
                    try
                    {
                        var remote = new IPEndPoint(IPAddress.Any, MulticastPort);
                        // remote is overwritten with the sender's address, which the MSD case
                        // uses.
                        var received = client.EndReceive(ar, ref remote);
                        EventsLogger.Debug("Pm3Searcher", string.Format("Received from {0}", remote.Address));
                        if (received.Length != 0 && received[0] == 0xc0)
                        {
                            // Drops the leading 0xC0 and the last three bytes, so a 12-byte
                            // datagram leaves 8 bytes for ReadCommands.
                            received = received.Skip(1).Take(received.Length - 1 - 3).ToArray();
                        }
                        else
                        {
                            client.BeginReceive(ReceiveCallBack, bundle);
                            return;
                        }
                        var commands = Serializer.ReadCommands(received).ToList();
                        if (commands.Count > 0)
                        {
                            // The first command supplies the serial; LocalEndpoint records the
                            // endpoint this socket was bound to.
                            var result = new ConnectionParameters
                            {
                                ConnectionType = ConnectionType.TCP,
                                Serial = commands[0].Data.Item.ToString(),
                                LocalEndpoint = ep,
                                PluginId = "PM3",
                            };
                            var ipAddress = GetIpAddress(commands);
                            // The first command's device id picks the type: C, LC and VC take
                            // Address from the IPAddr parameter, while MSD takes MsdAddress from
                            // the sender and leaves Address unset.
                            switch (commands[0].Device.Id)
                            {
                                case GcDeviceId:
                                    result.Address = ipAddress.ToInt();
                                    result.DeviceType = DeviceType.GC;
                                    break;
                                case LcDeviceId:
                                    result.Address = ipAddress.ToInt();
                                    result.DeviceType = DeviceType.LC;
                                    break;
                                case MsdDeviceId:
                                    result.MsdAddress = remote.Address.ToInt();
                                    result.IsMsdOn = true;
                                    result.DeviceType = DeviceType.MSD;
                                    break;
                                case VcDeviceId:
                                    result.Address = ipAddress.ToInt();
                                    result.DeviceType = DeviceType.VC;
                                    break;
                            }
                            // Reported only when the caller's filter contains the type and the
                            // type is not None.
                            if (bundle.DeviceFilter.HasFlag(result.DeviceType) && result.DeviceType != DeviceType.None)
                            {
                                bundle.FindedAction(result);
                            }
                        }
                    }
                    catch (SocketException)
                    {
                        // Вылетает, если нет smms, или если нет ответа следующие 3000 мс.
                        // Перезапускаем прослушивание
                    }
                        
                    if (client.Client == null)
                    {
                        return;
                    }
                    client.BeginReceive(ReceiveCallBack, bundle);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        private static IPAddress GetIpAddress(List<Command> commands)
        {
            var ipAddrStr = commands.FirstOrDefault(c=> c.Param.Id == "IPAddr")?.Data.Items[0].ToString();
            if (string.IsNullOrEmpty(ipAddrStr))
            {
                return IPAddress.Any;
            }
            IPAddress ipAddress;
            if (IPAddress.TryParse(ipAddrStr, out ipAddress))
            {
                return ipAddress;
            }
            int i;
            if (int.TryParse(ipAddrStr, out i))
            {
                return new IPAddress(i);
            }
            return IPAddress.Any;
        }

        /// <summary>
        /// Runs on a pooled thread: it refreshes UsrManager and MoxaManager with 500 ms pauses,
        /// collects every listed endpoint and probes them in parallel. Each probe connects an
        /// Instrument in FindMode, waits 4 s and reports a GC result only if device C #1 has a
        /// SerialNumber parameter. A failure drops only that endpoint, and findedAction may run
        /// concurrently on several probe threads.
        /// </summary>
        private static void SearchPm21(Action<ConnectionParameters> findedAction)
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                var epCollection = new List<IPEndPoint>();
                UsrManager.Instance.Refresh();
                Thread.Sleep(500);
                MoxaManager.Instance.Refresh();
                Thread.Sleep(500);
                // Подключения к МОХА
                foreach (var moxa in MoxaManager.Instance)
                {
                    epCollection.Add(new IPEndPoint(moxa.IpAddress, moxa.GetOperationPort()));
                }

                // Подключения к USR
                foreach (var usr in UsrManager.Instance)
                {
                    epCollection.Add(new IPEndPoint(usr.IpAddress, usr.Port));
                }
                Parallel.ForEach(epCollection, moxa =>
                {
                    try
                    {
                        ConnectionParameters pars = new ConnectionParameters()
                        {
                            ConnectionType = ConnectionType.TCP,
                            Address = moxa.Address.ToInt(),
                            Port = moxa.Port,
                            DeviceType = DeviceType.GC,
                        };
                        var client = new Instrument() { FindMode = true };
                        try
                        {
                            client.Connect(new ConnectionParameters()
                            {
                                Address = pars.Address,
                                Port = pars.Port,
                            }.Serialize());

                            Thread.Sleep(4000);

                            var p = client.Params[GcDeviceId, 1, "SerialNumber"];
                            if (p == null)
                            {
                                return;
                            }
                            pars.Serial = p.Assigned as string;
                            findedAction(pars);
                        }
                        finally
                        {
                            // Runs on every exit, including the early return when no serial
                            // parameter exists.
                            client.Disconnect();
                            client.Dispose();
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                });
            });
        }

        private static uint ToInt(this IPAddress ip)
        {
            return BitConverter.ToUInt32(ip.GetAddressBytes().ToArray(), 0);
        }
    }
}
