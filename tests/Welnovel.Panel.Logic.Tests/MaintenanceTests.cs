using System.IO;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Maintenance;
using Xunit;

namespace Welnovel.Panel.Logic.Tests
{
    public class MaintenanceTests
    {
        [Fact]
        public void AnalysisStartsCountOnTheirChannelUpToTheLimitAndAreKeptInTheDeviceFile()
        {
            // The manager loads on the context it was made on; xunit's own context does not run Send inline.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            // A fresh serial means no earlier device file is loaded.
            var serial = "LogicTest" + System.Guid.NewGuid().ToString("N");
            var device = MaintenanceManager.Instance[serial, null];
            var inlet1 = device.Operations.OfType<StartOperation>().First(o => o.StartChannel == 1);
            var inlet2 = device.Operations.OfType<StartOperation>().First(o => o.StartChannel == 2);
            inlet1.IsActive = inlet2.IsActive = true;
            inlet1.Limit = 2;

            // Three starts against a limit of 2: the count stops at 2 and the operation signals.
            // Channel 2 stays at 0.
            device.InformAnalysisStarted(1);
            device.InformAnalysisStarted(1);
            device.InformAnalysisStarted(1);
            Assert.Equal(2, inlet1.Current);
            Assert.True(inlet1.IsSignaled);
            Assert.Equal(0, inlet2.Current);

            var fileName = Path.Combine(EventsLogger.GetLogFolder(), "Maintenance", serial + ".Maintenance.log");
            try
            {
                MaintenanceManager.Instance.Save(device);
                // Reading the same serial after Save must give back the saved counts and the same
                // set of operations.
                var loaded = MaintenanceManager.Instance[serial, null];
                var loadedInlet1 = loaded.Operations.OfType<StartOperation>().First(o => o.StartChannel == 1);
                Assert.Equal(2, loadedInlet1.Current);
                Assert.True(loadedInlet1.IsSignaled);
                Assert.Equal(device.Operations.Count, loaded.Operations.Count);
            }
            finally
            {
                File.Delete(fileName);
                // The Maintenance folder and the log folder are removed only when empty, so other
                // content is left alone.
                foreach (var folder in new[] { Path.GetDirectoryName(fileName), EventsLogger.GetLogFolder() })
                    if (Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any())
                        Directory.Delete(folder);
            }
        }
    }
}
