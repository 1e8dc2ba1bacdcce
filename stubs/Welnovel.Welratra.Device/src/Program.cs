// Runs the Welratra stand-in on a serial line: Welnovel.Welratra.Device.exe [/port=/tmp/welratra-device] [/tray=10x10]
// A path (Linux: one end of a socat pseudo-terminal pair) is read and written as a file; a port name (COM3) is
// opened at 115200 8N1, as Welnovel.VirtualChromatograph.Welratra opens its end.
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;

namespace Welnovel.Welratra.Device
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
            var port = GetValue(args, "port", "/tmp/welratra-device");
            var tray = GetValue(args, "tray", "10x10").Split('x');
            var device = new WelratraDevice(int.Parse(tray[0]), int.Parse(tray[1]));
            Stream line;
            if (port.StartsWith("/"))
                line = new FileStream(port, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            else
            {
                var serial = new SerialPort(port, 115200, Parity.None, 8, StopBits.One);
                serial.Open();
                line = serial.BaseStream;
            }
            Console.WriteLine("Welratra stand-in (Modbus ASCII, device {0}, tray {1}) on {2}. Stop with Ctrl+C.", WelratraDevice.DeviceId, string.Join("x", tray), port);
            var frame = new MemoryStream();
            int read;
            while ((read = line.ReadByte()) >= 0)
            {
                frame.WriteByte((byte)read);
                if (read != '\n') continue;
                var answer = device.Answer(frame.ToArray());
                frame.SetLength(0);
                if (answer == null) continue;
                line.Write(answer, 0, answer.Length);
                line.Flush();
            }
        }
    }
}
