// Runs the MelsaNia stand-in: Welnovel.MelsaNia.Device.exe [/ip=127.0.0.1] [/port=9720]
using System;
using System.Linq;
using System.Net;

namespace Welnovel.MelsaNia.Device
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
            using (var device = new MelsaNiaDevice())
            {
                device.Start(IPAddress.Parse(GetValue(args, "ip", "127.0.0.1")), int.Parse(GetValue(args, "port", "9720")));
                Console.WriteLine("MelsaNia stand-in {0} on {1}:{2}. Press Enter to stop.", device.SerialNumber, GetValue(args, "ip", "127.0.0.1"), device.Port);
                Console.ReadLine();
            }
        }
    }
}
