/*
 * Broadcasts a discovery query from every local IPv4 address and raises DeviceFinded for each
 * reply, parsed into a Moxa record. Find sends the queries and then sleeps for the timeout.
 * Replies are handled asynchronously by AsyncCallback, which re-arms the receive on the same
 * socket after each one.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Welnovel.Converter.Logger;

namespace Welnovel.AnalogTransmitter.Helpers
{
   

    public class Finder
    {
        public void Find(Int32 timeout)
        {
            // Get all IP addresses
            var iPAddrs = from a in NetworkInterface.GetAllNetworkInterfaces()
                          from addr in a.GetIPProperties().UnicastAddresses
                          where addr.Address.AddressFamily == AddressFamily.InterNetwork
                          select addr.Address;

            foreach (var iPAddr in iPAddrs.ToArray())
            { // Foreach IP
                try
                {
                    // Binding to the interface address with port 0 picks a free local port, so
                    // each interface sends and listens on its own socket.
                    var udps = new UdpClient(new IPEndPoint(iPAddr, 0)) { EnableBroadcast = true };
                    // The receive is started before sending so an early reply is not missed.
                    udps.BeginReceive(AsyncCallback, udps);
                    // Send query to Moxa
                    udps.Send(new byte[] { 0x01, 0x00, 0x00, 0x08, 0x00, 0x00, 0x00, 0x01 }, 8, new IPEndPoint(IPAddress.Broadcast, 4800));
                    Thread.Sleep(10);
                }
                catch (Exception e)
                {
                    // A failing interface is logged with its address and skipped; the remaining
                    // interfaces are still queried.
                    EventsLogger.Error(this, e, "{361964d0-2ec2-4415-a107-5ac65be2ca85} " + iPAddr);
                }
            };

            // This wait is the window in which the callbacks gather replies; Find itself returns
            // nothing.
            Thread.Sleep(timeout);
        }

        private void AsyncCallback(IAsyncResult ar)
        {
            var ep = new IPEndPoint(IPAddress.Any, 0);
            var udps = ar.AsyncState as UdpClient;
            
            if (udps == null)
                return;

            var moxa = new Moxa(new MemoryStream(udps.EndReceive(ar, ref ep)));
            OnDeviceFinded(moxa);

            // Re-arming after each reply lets one socket deliver several responses.
            udps.BeginReceive(AsyncCallback, udps);
        }

        public event FindDeviceEventHandler DeviceFinded;

        protected virtual void OnDeviceFinded(Moxa device)
        {
            if (DeviceFinded != null)
                DeviceFinded(this, device);
        }
    }
}
