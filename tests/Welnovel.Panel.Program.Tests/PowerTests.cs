using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.PowerServiceReference;
using Xunit;

namespace Welnovel.Panel.Program.Tests
{
    /// <summary>
    /// The Panel's power client (PowerMonitorHelper, internal, reached by reflection) with the power service
    /// stand-in run as installed (mono bin/SystemPowerService.exe) as its server on net.tcp port 63240.
    /// </summary>
    public class PowerTests
    {
        [Fact]
        public void MainsOffComeAsOfflineStatusThenShutDownAfterTheTimeOutSet()
        {
            // Walks up from the test assembly's folder to the one holding Directory.Build.props.
            // If no folder up the chain has it, Parent ends as null and the loop throws.
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(PowerTests).Assembly.Location));
            while (!File.Exists(Path.Combine(dir.FullName, "Directory.Build.props")))
                dir = dir.Parent;
            // Standard input is redirected because the service is driven by lines written to it:
            // "offline", and later an empty line.
            var start = new ProcessStartInfo("mono", "SystemPowerService.exe")
            {
                WorkingDirectory = Path.Combine(dir.FullName, "bin"), UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            var shutDown = new ManualResetEventSlim();
            Action<LogMessage> onMessage = null;
            using (var service = Process.Start(start))
            {
                try
                {
                    var type = typeof(PowerItem).Assembly.GetType("Welnovel.Panel.UI.Helpers.PowerMonitorHelper");
                    var helper = type.GetProperty("Instance").GetValue(null);
                    Func<string, object> get = name => type.GetProperty(name).GetValue(helper);
                    // Registered: the service has sent the UPS status.
                    Assert.True(SpinWait.SpinUntil(() => (bool)get("IsConnected") && (Status)get("Status") == Status.Online, 15000));
                    // A two-second timeout keeps the wait short. The elapsed check at the end
                    // proves the helper waited at least this long.
                    type.GetProperty("PowerOffTimeOut").SetValue(helper, 2.0);
                    Assert.Equal(2.0, get("PowerOffTimeOut"));

                    // The expected text is read from the same resources the helper uses, so the
                    // match holds in whatever language they resolve to.
                    var powerOff = typeof(PowerItem).Assembly.GetType("Welnovel.Panel.UI.Properties.Resources")
                        .GetProperty("PanelWindow_PowerOf", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
                    onMessage = message =>
                    {
                        if (message.MessageType == LogMessageType.Error && message.Message == (string)powerOff) shutDown.Set();
                    };
                    PanelLog.Details.LastMessageChanged += onMessage;
                    // Timing starts just before the service goes offline, so the elapsed time
                    // covers the whole timeout.
                    var off = Stopwatch.StartNew();
                    service.StandardInput.WriteLine("offline");

                    Assert.True(SpinWait.SpinUntil(() => (Status)get("Status") == Status.Offline, 15000));
                    Assert.Equal("100%", get("Percents"));
                    Assert.True(shutDown.Wait(15000));
                    Assert.True(off.Elapsed >= TimeSpan.FromSeconds(2));
                }
                finally
                {
                    // The log event is static, so the handler is removed even when an assert
                    // failed. onMessage may still be null then, and -= accepts that.
                    PanelLog.Details.LastMessageChanged -= onMessage;
                    // An empty line is written before waiting for exit. A service still running
                    // after ten seconds is killed.
                    service.StandardInput.WriteLine();
                    if (!service.WaitForExit(10000)) service.Kill();
                }
            }
        }
    }
}
