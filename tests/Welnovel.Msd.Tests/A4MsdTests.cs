using System;
using System.IO;
using System.Linq;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.A4MSD.ChannelBuilder.Utils;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.SearchResult;
using Welnovel.A4MSD.SearchResult.Utils;
using Welnovel.MSD.ComponentsLib;
using Xunit;

namespace Welnovel.Msd.Tests
{
    public class A4MsdTests
    {
        [Fact]
        public void DefaultMethodGivesDeviceScansAndTheirChannelsAreBuiltFromScans()
        {
            var settings = MSDSettingsHelper.DefaultSettings();
            // The first segment gets a single range scan starting at mass 50, 150 wide and 0.5
            // long.
            settings.ClassicMode.Segments[0].Scans = new[]
            {
                new SetupScan { Type = ScanType.Range, ElementaryScans = new[] { new ElementaryScan { Mass = 50, MassOrSimWidth = 150, ScanLength = 0.5 } } }
            };
            var method = settings.ToDeviceMethod();
            var deviceScan = method.Segments.SelectMany(segment => segment.Scans).First();
            Assert.True(deviceScan.MaxMass > deviceScan.MinMass);

            var builder = new MSDChannelBuilder();
            // The builder has to be initialised with the default method and settings before scans
            // are processed.
            builder.Init(settings.Default(method), settings);
            Assert.True(builder.IsInit);
            var scans = Enumerable.Range(0, 5).Select(i =>
            {
                var scan = new ProfileScan { Number = i };
                // Ten intensities per mass unit over the scan's mass range.
                var count = (int)((deviceScan.MaxMass - deviceScan.MinMass) * 10);
                // Scan i is at time 60*i with every intensity i+1, so each total ion current
                // exceeds the one before.
                scan.Setup((float)deviceScan.MinMass, 10, 60f * i, Enumerable.Repeat((float)(i + 1), count).ToArray(),
                    deviceScan.NumScanInGroup, deviceScan.NumSegment, (short)deviceScan.NumScanInClassicMode);
                return (IScan)scan;
            }).ToList();
            builder.ProcessAll(scans);

            var channel = Assert.Single(builder.GetChannels(true));
            Assert.Equal(5, channel.Y.Count);
            // the total ion current grows with every scan
            Assert.True(channel.Y.Zip(channel.Y.Skip(1), (a, b) => b > a).All(grows => grows));
            // Scan times 0 to 240 span 4 on the channel, one sixtieth of the scan time.
            Assert.Equal(4, channel.EndTime - channel.StartTime, 3);
        }

        [Fact]
        public void ComponentLibrarySurvivesItsFileAndLoadsFromText()
        {
            var path = Path.GetTempFileName();
            try
            {
                var library = new Library
                {
                    Components = new[] { new LibComponent { Name = "Toluene", CasNo = 108883, Group = "A", Ions = new[] { 91.0, 92 }, MW = 92.14, Source = "test" } }
                };
                LibUtils.SaveToFile(library, path);
                var loaded = LibUtils.LoadFromStream(new MemoryStream(File.ReadAllBytes(path)));
                var component = Assert.Single(loaded.Components);
                Assert.Equal("Toluene", component.Name);
                // CasNo is unsigned, hence the u suffix.
                Assert.Equal(108883u, component.CasNo);
                Assert.Equal(new[] { 91.0, 92 }, component.Ions);

                // Tab-separated fields: number, name, CAS number, group, ions, molecular weight
                // and source. The line starting with # yields no component.
                File.WriteAllLines(path, new[] { "# name", "1\tBenzene\t71432\tB\t78\t77\t51\t52\t50\t39\t78.11\tNIST" });
                component = Assert.Single(LibTextUtils.LoadFromTextFile(path).Components);
                Assert.Equal("Benzene", component.Name);
                Assert.Equal(71432u, component.CasNo);
                Assert.Equal(78, component.Ions[0]);
                Assert.Equal(78.11, component.MW, 2);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MassPeaksAreFoundAndSearchResultsSurviveTheirFile()
        {
            var y = Enumerable.Range(0, 200).Select(i => 1000 * Math.Exp(-Math.Pow((i - 100) / 5.0, 2)) + 1).ToList();
            // A Gaussian centred on point 100 with width 5 over a baseline of 1. Its bounds are
            // expected within 20 points either side.
            var peak = Assert.Single(MSDIntegrationUtils.FindPeaks(y, i => i * 0.1, 1, new FindPeakParams()));
            Assert.InRange(peak.BeginIndex, 80, 100);
            Assert.InRange(peak.EndIndex, 100, 120);

            var result = new MSDSearchResult { StartMass = 50, EndMass = 550, Settings = new Welnovel.A4MSD.SearchResult.Settings.QualityAnalyseSettings() };
            var stream = new MemoryStream();
            MSDSearchResult.SaveToStream(result, stream);
            // Rethrowing makes any load error fail the test.
            var loaded = MSDSearchResult.LoadFromStream(new MemoryStream(stream.ToArray()), exception => throw exception);
            Assert.Equal(50, loaded.StartMass);
            Assert.Equal(550, loaded.EndMass);
        }
    }
}
