// Runs the headspace sampler stand-in:
//   Welnovel.Periphery.ASHS.Device.exe [/ip=127.0.0.1] [/port=4001] [/type=9]   (direct, as the Moxa NPort)
//   Welnovel.Periphery.ASHS.Device.exe /aux=2012 [/ip=127.0.0.1] [/type=9]      (through the PM3 stand-in)
using System;
using System.Linq;
using System.Net;

namespace Welnovel.Periphery.ASHS.Device
{
    public static class Program
    {
        private static string GetValue(string[] args, string key, string defaultValue)
        {
            var prefix = "/" + key + "=";
            // Takes the last /key=value argument whose prefix matches case-insensitively, so a
            // repeated option overrides earlier ones; none gives the default.
            return args.Where(arg => arg.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).Select(arg => arg.Substring(prefix.Length)).LastOrDefault() ?? defaultValue;
        }

        public static void Main(string[] args)
        {
            var ip = GetValue(args, "ip", "127.0.0.1");
            var aux = GetValue(args, "aux", null);
            using (var device = new HeadspaceDevice(byte.Parse(GetValue(args, "type", "9")), aux != null))
            {
                if (aux != null)
                {
                    device.ConnectAux(ip, int.Parse(aux));
                    Console.WriteLine("Headspace stand-in (type {0}) relayed through {1}:{2}. Press Enter to stop.", device.SamplerType, ip, aux);
                }
                else
                {
                    device.Listen(IPAddress.Parse(ip), int.Parse(GetValue(args, "port", "4001")));
                    Console.WriteLine("Headspace stand-in (type {0}) on {1}:{2}. Press Enter to stop.", device.SamplerType, ip, device.Port);
                }
                Console.ReadLine();
            }
        }
    }
}
