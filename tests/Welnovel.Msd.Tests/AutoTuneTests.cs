using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.AutoTune.Tests;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Scanning;
using Xunit;

namespace Welnovel.Msd.Tests
{
    // MSD stand-in sessions share the static data root, so they run one at a time
    [Collection("MsdSession")]
    public class AutoTuneTests : System.IDisposable
    {
        // the auto-tune's own log, written by the queue runs
        private readonly bool _hadAutoTuneLog = Directory.Exists(Path.Combine(Welnovel.Logger.LogManager.RootPath, "MSD AutoTune"));

        public void Dispose()
        {
            // The auto-tune log is deleted only when this test created it.
            if (!_hadAutoTuneLog)
                MsdSession.DeleteLog("MSD AutoTune");
        }

        [Fact]
        public void HardwareTestsPassOnAHealthyInstrument()
        {
            using (var session = new MsdSession())
            {
                // The queue is run only once the instrument waits for a method.
                Assert.True(MsdSession.WaitFor(() => session.Msd.Status.Stage == Stage.WaitingForMethod));
                // Leak, system and report tests are left out. The leak test has its own test
                // below.
                var items = ReportTest.DefaultQueueItems.Where(item => !(item is LeakTest || item is SystemTest || item is ReportTest)).ToArray();
                var executor = new QueueExecutor();

                Assert.True(executor.Run(items, new QueueState(session.Msd, new Tune(), false)));
                Assert.All(items, item => Assert.True(item.IsExecuted, item.Name));
                // A result that is not a double counts as 0 and fails the 1100 check.
                Assert.Equal(1100, items.OfType<FreqTest>().Single().Result[0].Cell.Value as double? ?? 0, 0);
                Assert.All(items.OfType<DetectorTest>().Single().Result, row => Assert.True(row.IsValid, row.Name));
                Assert.True(items.OfType<RodTest>().Single().Result[3].IsValid);
            }
        }

        [Fact]
        public void LeakTestSeesTheCalibrationGasComeAndGoWithItsValve()
        {
            using (var session = new MsdSession())
            {
                Assert.True(MsdSession.WaitFor(() => session.Msd.Status.Stage == Stage.WaitingForMethod));
                var leak = ReportTest.DefaultQueueItems.OfType<LeakTest>().Single();

                Assert.True(new QueueExecutor().Run(new[] { leak }, new QueueState(session.Msd, new Tune(), false)));
                Assert.All(leak.Result, row => Assert.True(row.IsValid, row.Name));
                // The first reading must exceed the second more than twentyfold.
                Assert.True((double)leak.Result[0].Cell.Value > 20 * (double)leak.Result[1].Cell.Value);
            }
        }

        [Fact]
        public void TuneQueueFromItsFileMovesGainAndKeepsTheMassScale()
        {
            var name = "test" + System.Guid.NewGuid().ToString("N");
            // LoadAsQueueItems takes only a name, so the file goes into AutoTunes beside the
            // assembly under a unique name.
            var root = Path.Combine(Path.GetDirectoryName(typeof(QueueStorage).Assembly.Location), "AutoTunes");
            var existed = Directory.Exists(root);
            Directory.CreateDirectory(root);
            var path = Path.Combine(root, name + ".xml");
            try
            {
                using (var stream = File.Create(path))
                    new XmlSerializer(typeof(ArrayList), null, new[] { typeof(MassSettings), typeof(GainSettings) }, new XmlRootAttribute("AutoTune"), null)
                        .Serialize(stream, new ArrayList { new MassSettings(), new GainSettings() });
                using (var session = new MsdSession())
                {
                    Assert.True(MsdSession.WaitFor(() => session.Msd.Status.Stage == Stage.WaitingForMethod));
                    var items = QueueStorage.LoadAsQueueItems(name);
                    var tune = new Tune();

                    Assert.True(new QueueExecutor().Run(items, new QueueState(session.Msd, tune, false)));
                    // Each stored setting comes back as its tune, in file order.
                    var mass = Assert.IsType<MassTune>(items[0]);
                    // The mass tune fills the Tune passed in through the queue state.
                    Assert.Same(tune, mass.Result);
                    Assert.InRange(mass.SlowMass1.Mass, 68.9, 69.1);
                    var gain = Assert.IsType<GainTune>(items[1]);
                    Assert.True(gain.Result > 100000);
                    Assert.InRange(gain.ScanBuilded.CalcPeakInfo().Height, 98000, 102000);
                }
            }
            finally
            {
                // If the folder already existed only this file is removed, otherwise the whole
                // folder is.
                if (existed)
                    File.Delete(path);
                else
                    Directory.Delete(root, true);
            }
        }
    }
}
