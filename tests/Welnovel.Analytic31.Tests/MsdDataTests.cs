using System;
using System.IO;
using System.Linq;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.FileMsdWriter;
using Welnovel.Analytic31.MSD;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Analytic31.Tests
{
    public class MsdDataTests : IDisposable
    {
        /// <summary>
        /// A per-instance folder under a fresh GUID keeps parallel runs apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "a31msd-" + Guid.NewGuid().ToString("N"));

        public MsdDataTests()
        {
            Directory.CreateDirectory(_folder);
        }

        [Fact]
        public void ScansThePanelRecordsBecomeTheMsdChannelOfTheRecordedChromatogram()
        {
            // The Panel's raw record of five scans, each one brighter than the one before.
            var settings = MSDSettingsHelper.DefaultSettings();
            // A single range scan starting at mass 50 with width 150, so the masses 51 to 60 below
            // fall inside it.
            settings.ClassicMode.Segments[0].Scans = new[]
            {
                new SetupScan { Type = ScanType.Range, ElementaryScans = new[] { new ElementaryScan { Mass = 50, MassOrSimWidth = 150, ScanLength = 0.5 } } }
            };
            var method = settings.ToDeviceMethod();
            // Each appended scan is tagged with this scan's segment and group numbers, so the
            // record can match it to the method.
            var deviceScan = method.Segments.SelectMany(segment => segment.Scans).First();
            var masses = Enumerable.Range(51, 10).Select(mass => (float)mass).ToArray();
            var panelFile = Path.Combine(_folder, "panel.msd");
            var record = new MSRecord(settings, method);
            using (var stream = File.Create(panelFile))
            {
                record.BeginSave(stream);
                for (int i = 0; i < 5; i++)
                {
                    // Scan i is at 60·i s, so 0 to 4 min. All ten masses have intensity i+1, so
                    // each scan sums to 10, 20, 30, 40, 50.
                    record.AppendCentroidScan(60f * i, (ushort)deviceScan.NumSegment, (ushort)deviceScan.NumScanInGroup,
                        Enumerable.Repeat((float)(i + 1), masses.Length).ToArray(), masses);
                }
                record.FinishSave();
            }
            var chromatogram = new Welnovel.Chromatogram.Model.Chromatogram();
            var writer = new MsdWriter();

            writer.StartRecord();
            writer.InitData(new MSDInfo(panelFile), chromatogram, Path.Combine(_folder, "record.chrx"));
            // All five scans are reported at once, and FinishProcess then leaves one channel point
            // per scan.
            writer.SetNewCount(5);
            writer.FinishProcess();

            var channel = Assert.Single(chromatogram.Channels);
            Assert.Equal(5, channel.Samples.Data.Count);
            // Each point is greater than the one before it.
            Assert.True(channel.Samples.Data.Zip(channel.Samples.Data.Skip(1), (a, b) => b > a).All(grows => grows));
            Assert.Equal(5, ((IMSData)writer.GetMSDData()).EnumerateAllScans().Count());

            // A marker at 3 min takes the fourth scan of the run, whose number is 3.
            var marker = new SpectrSingleMarker(3);
            MsdWork.CalculateSpectrSinglePoint(new[] { marker }, (IMSData)writer.GetMSDData(), () => false, null);
            Assert.Equal(3, marker.SpectrResult.Info.Signal.StartScanNumber);
            // At 3 min, that is 180 s, every mass has intensity 3+1 = 4. The check uses three
            // decimals.
            Assert.Equal(4, marker.SpectrResult.Points[0].Y, 3);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }
    }
}
