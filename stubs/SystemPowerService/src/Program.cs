// Runs the UPS stand-in: SystemPowerService.exe [/port=8086], with the power service's WCF contract on
// net.tcp://localhost:63240/Power/Service; type "offline" or "online" to switch the mains, an empty line to stop.
using System;
using System.Linq;
using Welnovel.Wcf;

namespace SystemPowerService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Where(arg => arg.StartsWith("/port=", StringComparison.OrdinalIgnoreCase)).Select(arg => int.Parse(arg.Substring(6))).LastOrDefault();
            using (var device = new UpsDevice())
            using (var service = new PowerService(device))
            {
                device.Start(port == 0 ? 8086 : port);
                var server = new WcfServerTcp<IPowerService, PowerService>(service, "Power", PowerService.Port);
                Console.WriteLine("UPS stand-in on ws://127.0.0.1:{0} and net.tcp port {1}. Type offline/online, Enter to stop.", port == 0 ? 8086 : port, PowerService.Port);
                string line;
                while (!string.IsNullOrEmpty(line = Console.ReadLine()))
                {
                    device.SetMains(line.Trim().ToLowerInvariant() != "offline");
                    service.MainsChanged();
                }
                server.Close();
            }
        }
    }
}
