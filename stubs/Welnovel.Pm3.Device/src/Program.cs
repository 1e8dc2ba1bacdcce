// Runs the PM3 stand-in: Welnovel.Pm3.Device.exe [/ip=127.0.0.1] [/port=2010] [/discovery=2011] [/aux=2012] [/line=4001] (the passive devices' line; off unless given) [/evrelio] (the Welratra sampler for Evrelio)
using System;
using System.Linq;
using System.Net;

namespace Welnovel.Pm3.Device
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
            using (var device = new Pm3Device())
            {
                if (args.Any(arg => arg.Equals("/evrelio", StringComparison.OrdinalIgnoreCase)))
                    device.Sampler = new WelratraSampler();
                device.Start(IPAddress.Parse(GetValue(args, "ip", "127.0.0.1")), int.Parse(GetValue(args, "port", "2010")), int.Parse(GetValue(args, "discovery", "2011")), int.Parse(GetValue(args, "aux", "2012")), int.Parse(GetValue(args, "line", "-1")));
                Console.WriteLine("PM3 stand-in {0} on {1}:{2}, discovery on UDP {3}, periphery (AUX) on TCP {4}, passive devices' line on TCP {5}. Press Enter to stop.", device.SerialNumber, GetValue(args, "ip", "127.0.0.1"), device.Port, device.DiscoveryPort, device.AuxPort, device.LinePort);
                Console.ReadLine();
            }
        }
    }
}
