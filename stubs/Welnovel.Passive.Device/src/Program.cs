// Runs the passive-device stand-in: Welnovel.Passive.Device.exe /device=<kind> [/host=127.0.0.1] [/aux=2012]
// [/<value>=<number>...], kind one of vympel, thermohygrometer, filer, pyrolytic, gauge, aquatrace, nitrogen,
// nitrogenhplc, namur, hydrogen; the values (T, RH, P, ...) are the readings it starts from.
using System;
using System.Globalization;
using System.Linq;

namespace Welnovel.Passive.Device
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
            using (var device = new PassiveDevice(GetValue(args, "device", "vympel")))
            {
                foreach (var name in device.Values.Keys.ToArray())
                    device.Values[name] = double.Parse(GetValue(args, name, device.Values[name].ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
                device.Connect(GetValue(args, "host", "127.0.0.1"), int.Parse(GetValue(args, "aux", "2012")));
                Console.WriteLine("Passive device stand-in ({0}) on AUX {1}:{2}. Press Enter to stop.", device.Kind, GetValue(args, "host", "127.0.0.1"), GetValue(args, "aux", "2012"));
                Console.ReadLine();
            }
        }
    }
}
