// Runs the LAS2 liquid autosampler stand-in:
//   Welnovel.Periphery.LAS2.Device.exe [/ip=127.0.0.1] [/port=4242] [/type=1]
// (point the LAS2 plugin at it with the LAS2Address and LAS2Port application settings).
using System;
using System.Linq;
using System.Net;

namespace Welnovel.Periphery.LAS2.Device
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
            using (var device = new Las2Device(int.Parse(GetValue(args, "type", "1"))))
            {
                device.Listen(IPAddress.Parse(GetValue(args, "ip", "127.0.0.1")), int.Parse(GetValue(args, "port", "4242")));
                Console.WriteLine("LAS2 stand-in (type {0}) on port {1}. Press Enter to stop.", device.DeviceType, device.Port);
                Console.ReadLine();
            }
        }
    }
}
