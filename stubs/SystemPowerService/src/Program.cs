// Runs the UPS stand-in: SystemPowerService.exe [/port=8086]; type "offline" or "online" to switch the
// mains, an empty line to stop.
using System;
using System.Linq;

namespace SystemPowerService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Where(arg => arg.StartsWith("/port=", StringComparison.OrdinalIgnoreCase)).Select(arg => int.Parse(arg.Substring(6))).LastOrDefault();
            using (var device = new UpsDevice())
            {
                device.Start(port == 0 ? 8086 : port);
                Console.WriteLine("UPS stand-in on ws://127.0.0.1:{0}. Type offline/online, Enter to stop.", port == 0 ? 8086 : port);
                string line;
                while (!string.IsNullOrEmpty(line = Console.ReadLine()))
                    device.SetMains(line.Trim().ToLowerInvariant() != "offline");
            }
        }
    }
}
