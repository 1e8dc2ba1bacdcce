/*
 * Runs in one of two modes. With the install flag it asks for connection and setup values, uploads
 * the first .dat package beside the executable to the device over SSH and runs its setup script.
 * Without the flag, given an existing source folder and a target path, it builds a signed package
 * from that folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Welnovel.Panel.Updater
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            // The install flag takes precedence; packaging runs only when the source folder exists
            // and a target path is given.
            if (CommandLine.Install)
            {
                Install();
            }
            else if ((string.IsNullOrEmpty(CommandLine.DistributivePath)) || (!Directory.Exists(CommandLine.DistributivePath)) || (string.IsNullOrEmpty(CommandLine.TargetPath)))
            {
                Console.WriteLine(@"Nothing to do...");
            }
            else
            {
                FilesSource.CreatePackage(CommandLine.DistributivePath, CommandLine.TargetPath);
            }
        }

        private static void Install()
        {
            var oldColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Magenta;
            ReadFromConsole("Login: ", out var login);
            ReadFromConsole("Password: ", out var password);
            ReadFromConsole("MonitorType (1 - Old; 2 - New; 3 - New10): ", out var monitorType);
            ReadFromConsole("Server IP: ", out var serverIp);
            ReadFromConsole("New server IP: ", out var newServerIp);
            ReadFromConsole("Chromatograph IP: ", out var gcIp);
            ReadFromConsole("Chromatograph Port: ", out var gcPortStr);
            ReadFromConsole("Wi-Fi SSID: ", out var wifiSsid);
            ReadFromConsole("Wi-Fi PASSWORD: ", out var wifiPassword);

            // Only the first *.dat file found in the executable's folder is uploaded; with none,
            // the method returns without connecting.
            var file = Directory.EnumerateFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "*.dat").FirstOrDefault();
            if (file == null) return;
            var ssh = new SSHHelper(serverIp, login, password, Console.WriteLine);
            if (!ssh.Connect())
            {
                Console.ForegroundColor = oldColor;
                return;
            }
            ssh.Upload(file, (pair, d) => { Console.WriteLine(pair.Key); });
            // A port that does not parse, such as empty input, falls back to 2010.
            var isPortParsed = Int32.TryParse(gcPortStr, out int gcPortInt);
            ssh.RunScripts(newServerIp, gcIp, isPortParsed ? gcPortInt : 2010, monitorType, wifiSsid, wifiPassword);
            Console.ForegroundColor = oldColor;
        }

        private static void ReadFromConsole(string title, out string result)
        {
            Console.Write(title);
            // ReadLine yields null at end of input, and only trailing spaces are trimmed.
            result = Console.ReadLine()?.TrimEnd(' ');
        }
    }
}
