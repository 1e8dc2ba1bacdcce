using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Logger;
using Xunit;

namespace Welnovel.Panel.Logic.Tests
{
    public class ManagerServiceTests
    {
        [Fact]
        public void PanelManagerRunsUnderMonoServiceOnItsProfilesFolderAndStops()
        {
            var folder = Path.Combine(Path.GetTempPath(), "PanelManager" + Guid.NewGuid().ToString("N"));
            var app = Path.Combine(folder, "app");
            var profiles = Path.Combine(folder, "profiles");
            Directory.CreateDirectory(app);
            Directory.CreateDirectory(profiles);
            var here = Path.GetDirectoryName(typeof(ManagerServiceTests).Assembly.Location);
            // The service runs from a private copy, so the .config written next to the exe sets
            // its ProfilesFolder.
            foreach (var file in Directory.EnumerateFiles(here, "*.dll").Concat(new[] { Path.Combine(here, "Welnovel.Panel.Manager.exe") }))
                File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(app, "Welnovel.Panel.Manager.exe.config"),
                "<configuration><appSettings><add key=\"ProfilesFolder\" value=\"" + profiles + "\" /></appSettings></configuration>");
            var logFolder = Path.Combine(LogManager.RootPath, "Welnovel.Panel.Manager");
            // Logs that exist before the run are ignored when reading and kept when cleaning up.
            var oldLogs = Directory.Exists(logFolder) ? Directory.GetFiles(logFolder) : new string[0];
            // The service may still hold its log open, so the file is opened with ReadWrite and
            // Delete sharing.
            Func<string> newLog = () => string.Concat(Directory.Exists(logFolder)
                ? Directory.GetFiles(logFolder).Except(oldLogs).Select(f => { using (var s = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)) return new StreamReader(s).ReadToEnd(); })
                : new string[0]);
            var service = Process.Start(new ProcessStartInfo("mono-service",
                string.Format("-d:\"{0}\" -l:\"{1}\" -m:PanelManagerTest Welnovel.Panel.Manager.exe", app, Path.Combine(folder, "service.lock"))) { UseShellExecute = false });
            try
            {
                var end = DateTime.Now.AddSeconds(20);
                while (!newLog().Contains("Служба запущена.") && DateTime.Now < end) Thread.Sleep(100);
                Assert.Contains("Служба запущена.", newLog());
                // mono-service listens for its stop signal only once OnStart has returned: wait until
                // the process catches SIGTERM (bit 15 of SigCgt in /proc/<pid>/status).
                var pid = int.Parse(File.ReadAllText(Path.Combine(folder, "service.lock")).Trim());
                // SigCgt is a hex mask in which bit n-1 stands for signal n. SIGTERM is 15, so the
                // mask is 1 << 14 = 0x4000. Substring(7) skips "SigCgt:".
                Func<bool> catchesTerm = () => File.ReadAllLines("/proc/" + pid + "/status").Where(l => l.StartsWith("SigCgt:"))
                    .Any(l => (Convert.ToUInt64(l.Substring(7).Trim(), 16) & 0x4000) != 0);
                end = DateTime.Now.AddSeconds(20);
                while (!catchesTerm() && DateTime.Now < end) Thread.Sleep(100);
                // mono-service runs the service in the process named by its lock file; TERM stops it as the service control manager would.
                Process.Start(new ProcessStartInfo("kill", "-TERM " + pid) { UseShellExecute = false }).WaitForExit();
                end = DateTime.Now.AddSeconds(20);
                while (!newLog().Contains("Служба остановлена.") && DateTime.Now < end) Thread.Sleep(100);
                Assert.Contains("Служба остановлена.", newLog());
            }
            finally
            {
                // On failure, both mono-service and the process named in the lock file may still
                // run. ArgumentException means that process has already gone.
                if (!service.HasExited) service.Kill();
                int left;
                if (File.Exists(Path.Combine(folder, "service.lock")) && int.TryParse(File.ReadAllText(Path.Combine(folder, "service.lock")).Trim(), out left))
                    try { Process.GetProcessById(left).Kill(); } catch (ArgumentException) { }
                if (Directory.Exists(logFolder))
                {
                    foreach (var log in Directory.GetFiles(logFolder).Except(oldLogs)) File.Delete(log);
                    // The log folder is removed only when this run left it empty.
                    if (!Directory.EnumerateFileSystemEntries(logFolder).Any()) Directory.Delete(logFolder);
                }
                Directory.Delete(folder, true);
            }
        }
    }
}
