// Runs the PM2 stand-in: Welnovel.Pm2.Device.exe [/ip=127.0.0.1] [/port=4001]
using System;
using System.Linq;
using System.Net;

namespace Welnovel.Pm2.Device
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
            using (var device = new Pm2Device())
            {
                device.Start(IPAddress.Parse(GetValue(args, "ip", "127.0.0.1")), int.Parse(GetValue(args, "port", "4001")));
                Console.WriteLine("PM2 stand-in {0} on {1}:{2}. Press Enter to stop.", device.SerialNumber, GetValue(args, "ip", "127.0.0.1"), device.Port);
                Console.ReadLine();
            }
        }
    }
}
