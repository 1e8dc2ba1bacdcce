/*
 * Scans the last-octet range of one address for instruments on a background work item and reports
 * each instrument that answers. A static flag makes a call return at once while a scan runs, and
 * finally clears that flag. Each host number gets a TCP client on DefaultPort and an Instrument in
 * search mode, and they are connected one after another. Clients that fail to connect are dropped.
 * Errors are logged rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.MelsaNia.Model;
using System.Net;
using Welnovel.Panel.MelsaNia;
using System.Threading;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    internal static class Searcher
    {
        internal const int DefaultPort = 9720;
        private static bool _isSearching = false;

        public static void Search(Action<ConnectionParameters> finded)
        {
            if (_isSearching)
                return;
            _isSearching = true;
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                try
                {
                    var clients = new System.Collections.Generic.List<ClientTcp>();
                    var instruments = new System.Collections.Generic.List<Instrument>();

                    System.Collections.Generic.IEnumerable<System.Net.IPAddress> addresses = System.Linq.Enumerable.Repeat(System.Net.IPAddress.Parse("192.168.1.0"), 1);
                    // Each InformationReaded becomes a call to finded with the client's address,
                    // DefaultPort, the MelsaNia device type and the reported serial. BitConverter
                    // packs the address bytes, so on a little-endian host the first octet is the
                    // lowest byte.
                    Action<Instrument, Client> readed = (instrument, client) => finded(new ConnectionParameters
                    {
                        Address = BitConverter.ToUInt32(((ClientTcp)client).Ip.GetAddressBytes(), 0),
                        Port = DefaultPort,
                        DeviceType = DeviceType.MelsaNia,
                        Serial = instrument.SerialNumber
                    });

                    foreach (System.Net.IPAddress address in addresses)
                    {
                        var bytes = address.GetAddressBytes();
                        // Only the last byte varies, from 1 to 254, skipping 0 and 255.
                        for (int index = 1; index < 255; index++)
                        {
                            bytes[3] = (byte)index;
                            var client = new ClientTcp(c => { })
                            {
                                Ip = new System.Net.IPAddress(bytes),
                                Port = DefaultPort
                            };
                            clients.Add(client);
                        }
                        foreach (var client in clients.ToArray())
                        {
                            var instrument = new Instrument { IsSearching = true };
                            instrument.InformationReaded += readed;
                            instruments.Add(instrument);
                            if (!instrument.ConnectSync(client))
                            clients.Remove(client);
                        }
                    }
                    // Instruments have three seconds to report. After that, clients are closed and
                    // handlers detached, so later replies are not reported.
                    Thread.Sleep(3000);
                    clients.ProcessAll(c => c.Close(), null);
                    instruments.ProcessAll(i =>
                    {
                        i.Dispose();
                        i.InformationReaded -= readed;
                    });
                }
                catch (Exception e)
                {
                    EventsLogger.Error("Welnovel Searcher", e, "{4596645f-a4ae-462c-8a76-8238221be4bf}");
                }
                finally { _isSearching = false; }
            });
        }
    }
}
