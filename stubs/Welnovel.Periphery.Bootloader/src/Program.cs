using System;
using System.Linq;

namespace Welnovel.Periphery.Bootloader
{
    internal static class Program
    {
        /// <summary>
        /// Welnovel.Periphery.Bootloader.exe [port [name [password-hex [frame-length [flash-size]]]]]
        /// </summary>
        private static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 0;
            var name = args.Length > 1 ? args[1] : "AS24";
            var password = args.Length > 2 ? Enumerable.Range(0, args[2].Length / 2).Select(i => Convert.ToByte(args[2].Substring(i * 2, 2), 16)).ToArray() : new byte[] { 0xAA, 0xBB };
            var frameLen = args.Length > 3 ? int.Parse(args[3]) : 128;
            var flashSize = args.Length > 4 ? int.Parse(args[4]) : 56536;
            using (var device = new Bootloader(name, password, frameLen, flashSize, port))
            {
                Console.WriteLine("Bootloader {0} on 127.0.0.1:{1}; Enter stops it.", name, device.Port);
                Console.ReadLine();
            }
        }
    }
}
