// Runs the MSD stand-in: Welnovel.Msd.Device.exe [/ip=127.0.0.1] [/port=5300] [/serial=MSD00001]
using System;
using System.Linq;
using System.Net;

namespace Welnovel.Msd.Device
{
    public static class Program
    {
        private static string GetValue(string[] args, string key, string defaultValue)
        {
            var prefix = "/" + key + "=";
            return args.Where(arg => arg.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).Select(arg => arg.Substring(prefix.Length)).LastOrDefault() ?? defaultValue;
        }

        public static void Main(string[] args)
        {
            using (var device = new MsdDevice { SerialId = GetValue(args, "serial", "MSD00001") })
            {
                device.Start(IPAddress.Parse(GetValue(args, "ip", "127.0.0.1")), int.Parse(GetValue(args, "port", "5300")));
                Console.WriteLine("MSD stand-in {0} on {1}:{2}, discovery on UDP {3}. Press Enter to stop.", device.SerialId, GetValue(args, "ip", "127.0.0.1"), device.Port, MsdDevice.DiscoveryPort);
                Console.ReadLine();
            }
        }
    }
}
