using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Welnovel.Programs.Tests
{
    /// <summary>
    /// Runs the built bin/Welnovel.ServicesGuardian.exe with mono-service, with a registry folder of
    /// its own (HKLM Software\Welnovel\Services lists the services to watch, Software\Welnovel\Logs
    /// points the log at a temporary folder).
    /// </summary>
    public class ServicesGuardianTests
    {
        [Fact]
        public void GuardianLooksUpTheServicesListedInTheRegistry()
        {
            var root = Path.Combine(Path.GetTempPath(), "guardian-" + Guid.NewGuid().ToString("N"));
            WriteMachineKey(root, @"software\welnovel\services", "Welnovel.Watched", "1");
            WriteMachineKey(root, @"software\welnovel\logs", "Path", Path.Combine(root, "logs"));
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(ServicesGuardianTests).Assembly.Location));
            while (!File.Exists(Path.Combine(dir.FullName, "Directory.Build.props")))
                dir = dir.Parent;
            var bin = Path.Combine(dir.FullName, "bin");
            try
            {
                var start = new ProcessStartInfo("mono-service", "-l:\"" + Path.Combine(root, "lock") + "\" -d:\"" + bin + "\" --no-daemon Welnovel.ServicesGuardian.exe")
                {
                    WorkingDirectory = bin,
                    UseShellExecute = false,
                };
                start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
                using (var process = Process.Start(start))
                {
                    Thread.Sleep(3000);
                    Process.Start("kill", "-TERM " + process.Id).WaitForExit();
                    Assert.True(process.WaitForExit(10000));
                }

                var log = File.ReadAllText(Directory.GetFiles(Path.Combine(root, "logs", "Welnovel.ServicesGuardian")).Single());
                Assert.Contains("Служба запущена.", log);
                // The listed service is looked up among the installed ones every second; Mono has no
                // service control manager, so the lookup fails there and is logged, and the watch goes on.
                Assert.Contains("[ServicesWatcher] System.NotImplementedException", log);
                Assert.Contains("at System.ServiceProcess.ServiceController.GetServices", log);
                Assert.Contains("Служба остановлена.", log);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        private static void WriteMachineKey(string root, string key, string name, string value)
        {
            var folder = Path.Combine(new[] { root, "registry", "LocalMachine" }.Concat(key.Split('\\')).ToArray());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "values.xml"),
                string.Format("<values>\n<value name=\"{0}\"\ntype=\"string\">{1}</value>\n</values>\n", name, value));
        }
    }
}
