using System;
using System.Net;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Pm3.Device;
using Xunit;

namespace Welnovel.Panel.Logic.Tests
{
    /// <summary>The PM3 stand-in on a free loopback port and the connection the Panel uses for it.</summary>
    internal static class Pm3
    {
        static Pm3()
        {
            // The Panel's parts keep pool threads busy for long (the profile manager's watchers, waits on the
            // instrument); with all of them in one test process the pool must not have to grow slowly.
            ThreadPool.SetMinThreads(64, 64);
        }

        public static ConnectionParameters Start(Pm3Device device)
        {
            device.Start(IPAddress.Loopback, 0, -1, -1);
            return new ConnectionParameters { ConnectionType = ConnectionType.Tcp, Address = BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0), Port = device.Port, PluginId = "PM3" };
        }

        public static void WaitFor(Func<bool> condition, string what, int milliseconds = 15000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end) Thread.Sleep(50);
            Assert.True(condition(), what);
        }
    }
}
