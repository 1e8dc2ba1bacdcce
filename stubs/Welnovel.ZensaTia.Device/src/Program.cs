// Runs the ZensaTia stand-in: Welnovel.ZensaTia.Device.exe [/ip=127.0.0.1] [/port=4001] [/front=49] [/back=0] [/tray=0] [/vials=150]
using System;
using System.Linq;
using System.Net;

namespace Welnovel.ZensaTia.Device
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
            using (var device = new ZensaTiaDevice
            {
                Front = byte.Parse(GetValue(args, "front", "49")),
                Back = byte.Parse(GetValue(args, "back", "0")),
                Tray = byte.Parse(GetValue(args, "tray", "0")),
                Vials = int.Parse(GetValue(args, "vials", "150"))
            })
            {
                device.Start(IPAddress.Parse(GetValue(args, "ip", "127.0.0.1")), int.Parse(GetValue(args, "port", "4001")));
                Console.WriteLine("ZensaTia stand-in (front 0x{0:X2}, back 0x{1:X2}, tray {2}) on port {3}. Press Enter to stop.", device.Front, device.Back, device.Tray, device.Port);
                Console.ReadLine();
            }
        }
    }
}
