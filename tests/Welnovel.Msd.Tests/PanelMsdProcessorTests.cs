using System.IO;
using System.Linq;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Panel.MsdProcessor.MSD;
using Xunit;

namespace Welnovel.Msd.Tests
{
    /// <summary>
    /// The Panel's MSD processor's (Welnovel.Panel.MsdProcessor) recording, through the pieces it joins: the method it builds
    /// from the MSD settings and its scan file.
    /// </summary>
    // MSD stand-in sessions share the static data root, so they run one at a time
    [Collection("MsdSession")]
    public class PanelMsdProcessorTests
    {
        [Fact]
        public void ScansOfTheMethodRunAreRecordedIntoTheScanFile()
        {
            using (var session = new MsdSession())
            {
                var msd = session.Msd;
                Assert.True(MsdSession.WaitFor(() => msd.Status.Stage == Stage.WaitingForMethod), "initialised");
                msd.Flash.Tune = new Tune();
                var settings = MSDSettingsHelper.DefaultSettings();
                settings.ClassicMode.Segments[0].IsCatodeOn = true;
                settings.ClassicMode.Segments[0].Scans = new[]
                {
                    new SetupScan { Type = ScanType.Range, PolarityType = PolarityType.Positive, ElementaryScans = new[] { new ElementaryScan { Mass = 50, MassOrSimWidth = 250, ScanLength = 0.25 } } }
                };
                // the chromatograph's analysis lasts one second
                var arguments = new object[] { settings, new MSConfig { SessionTime = 1 / 60.0 }, null };
                var method = (Method)typeof(MsdScanFileWriter).Assembly.GetType("Welnovel.Panel.MsdProcessor.MSD.MsdSettingsConverter")
                    .GetMethod("CreateMethod").Invoke(null, arguments);

                var writer = new MsdScanFileWriter(settings, (DeviceMethod)arguments[2]);
                var ended = false;
                msd.ScanBuilded += scan =>
                {
                    if (scan == null)
                        ended = true;
                    else
                        writer.WriteScan(scan);
                };
                Assert.True(msd.SendMethod(method, waitStart: false), "method accepted");
                Assert.True(MsdSession.WaitFor(() => ended), "method ended");
                writer.FinishSave();
                Assert.True(writer.MsdScanCount >= 3, "scans recorded");
                // the analysis program takes the Panel's scan file into the chromatogram's
                var saved = Path.Combine(session.DataRoot, "run.msdx");
                using (var process = new MSRecordProcess(writer.MsdFileName, saved))
                    Assert.Equal(writer.MsdScanCount, process.SetRawCount(writer.MsdScanCount).Count());
                writer.Dispose();
                // the temporary scan file goes with the writer
                Assert.False(File.Exists(writer.MsdFileName));

                var data = MSDataUtils.LoadFromFile(saved);
                Assert.Equal((uint)writer.MsdScanCount, data.TotalRealCount);
                Assert.Equal(50, data.GetScanByIndex(0).StartMass, 0);
            }
        }
    }
}
