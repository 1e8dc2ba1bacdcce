using System;
using System.IO;
using System.Linq;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Analytic31.MSDCompare;
using Welnovel.Analytic31.MSDNoise;
using Welnovel.Analytic31.RAC.Process;
using Xunit;

namespace Welnovel.Analytic31.Extensions.Tests
{
    /// <summary>
    /// The MSD extensions. MSD noise and RAC draw their results with WPF charts, so under Mono they
    /// are reached through the calculations their runs make.
    /// </summary>
    public class MsdExtensionTests
    {
        /// <summary>
        /// 720 scans at 0.5 s each make 360 s, the 6 minutes passed to ToDeviceMethod.
        /// </summary>
        private const int ScanCount = 720;

        public MsdExtensionTests()
        {
            Program.Init();
        }

        /// <summary>
        /// The MSD record of a saved run, made as the Panel records and the program takes it in: one
        /// range scan of m/z 268-276 every 0.5 s for 6 minutes, the peak of m/z 272 at 3.5 minutes
        /// over a noisy base. Gives the record's file.
        /// </summary>
        private static string SaveMsd(string providerString, double peakHeight)
        {
            var settings = MSDSettingsHelper.DefaultSettings();
            settings.ClassicMode.RegistrationType = RegistrationType.Profile;
            settings.ClassicMode.Segments[0].Scans = new[]
            {
                new SetupScan { Type = ScanType.Range, PolarityType = PolarityType.Positive, ElementaryScans = new[] { new ElementaryScan { Mass = 268, MassOrSimWidth = 276, ScanLength = 0.5 } } }
            };
            var method = MSDSettingsHelper.ToDeviceMethod(settings, 6, false, null);
            // A fixed seed gives the same noise on every run.
            var random = new Random(1);
            var raw = Path.GetTempFileName();
            var record = new MSRecord(settings, method);
            using (var stream = new FileStream(raw, FileMode.Create))
            {
                record.BeginSave(stream);
                for (var i = 0; i < ScanCount; i++)
                {
                    var time = 0.5f * i;
                    // 81 points span m/z 268-276 in steps of 0.1, so j = 40 is m/z 272. The peak
                    // sits at 210 s (3.5 min) on a base of 100-109.
                    var values = Enumerable.Range(0, 81).Select(j =>
                        (float)(100 + random.Next(10) + peakHeight * Math.Exp(-Math.Pow((time - 210) / 6, 2) - Math.Pow((j - 40) / 3.0, 2)))).ToArray();
                    record.AppendProfileScan(time, 10, 268, 0, 0, values);
                }
                record.FinishSave();
            }
            var msdFileName = MSDataUtils.GetMsdFileName(FileDataUtils.GetFileNameFromProviderInfo(providerString));
            using (var process = new MSRecordProcess(raw, msdFileName))
            {
                // Every raw scan must come through the conversion.
                Assert.Equal(ScanCount, process.SetRawCount(ScanCount).Count());
            }
            // Deleted only after the process is disposed.
            File.Delete(raw);
            return msdFileName;
        }

        [Fact]
        public void MsdCompareBuildsTheIonChannelsOfEachRunByTheRules()
        {
            var chromatograms = Program.Save("msdcompare", Program.Chromatogram(1, "Октафторнафталин", 1), Program.Chromatogram(2, "Октафторнафталин", 1));
            foreach (var providerString in chromatograms)
            {
                SaveMsd(providerString, 5000);
            }
            var extension = new MSDCompareExtension();
            extension.Settings.GroupsInfo[0].Project = Program.Project("msdcompare");
            extension.Settings.GroupsInfo[0].Chromatograms = chromatograms.ToList();

            extension.Calculate();

            // the default rule builds the total ion current of every run
            var channels = Assert.IsType<Welnovel.Chromatogram.Model.Chromatogram>(extension.Result).Channels;
            Assert.Equal(2, channels.Count);
            Assert.StartsWith("#1: ", channels[0].Name);
            Assert.StartsWith("#2: ", channels[1].Name);
            Assert.Equal(ScanCount, channels[0].Samples.Data.Count);
            var top = channels[0].Samples.Data.IndexOf(channels[0].Samples.Data.Max());
            // The peak at 210 s falls on scan 210 / 0.5 = 420.
            Assert.InRange(top, 415, 425);
        }

        [Fact]
        public void MsdNoiseFindsThePeakOfTheAnalysedMassAndItsSignalToNoise()
        {
            var chromatograms = Program.Save("msdnoise", Program.Chromatogram(1, "Октафторнафталин", 1));
            var data = MSDataUtils.LoadFromFile(SaveMsd(chromatograms[0], 5000));
            // the preset: octafluoronaphthalene, m/z 272 at 3.5 minutes on a 15 m column
            var settings = new MSDNoiseSettings();

            var result = MSDNoiseCalculation.ISQCalc(data, settings);

            Assert.True(result.IsSuccesfull, result.Error);
            Assert.Equal(3.5, result.PeakTime, 1);
            Assert.InRange(result.RealMass, 271.5, 272.5);
            Assert.True(result.SignalNoise > 10, result.SignalNoise.ToString());

            settings.SelectedAnalyseId = 615;
            Assert.False(MSDNoiseCalculation.ISQCalc(data, settings).IsSuccesfull, "m/z 284 is not scanned");
        }

        [Fact]
        public void MsdNoiseReportsACancelledCalculationAsCancelled()
        {
            var chromatograms = Program.Save("msdnoiseabort", Program.Chromatogram(1, "Октафторнафталин", 1));
            var data = MSDataUtils.LoadFromFile(SaveMsd(chromatograms[0], 5000));
            // Abort is asked before the start, so the calculation stops at its first check.
            var calculation = new Welnovel.Analytic31.DataProcess.CalculationObject(null) { NeedAbort = true };

            var result = MSDNoiseCalculation.ISQCalc(data, new MSDNoiseSettings(), calculation, state => { });

            Assert.Equal(Welnovel.Analytic31.MSDNoise.Properties.Resources.MSDNoiseCalculation_ISQCalc_Расчёт_прерван, result.Error);
        }

        [Fact]
        public void RacChecksTheRelativeAbundancesOfTheSpectrumByTheSetOfItsStorage()
        {
            // 96 must be 5-9% of m/z 95, and 174 must be over 50% of it.
            RACDataStorage.Instance.Create("BFB", "@BFB\r\n95\tBase peak, 100% relative abundance\r\n96\t5-9% of m/z 95\r\n174\t> 50% of m/z 95\r\n");
            RACDataStorage.Instance.Refresh();
            RACData.Instance.LoadFromFile(RACDataStorage.Instance.RACDataSources.Single(source => source.Name == "BFB").FileName, false);
            var rac = Assert.Single(RACData.Instance.RACs);
            Assert.Equal("BFB", rac.Name);

            // 70/1000 = 7% and 600/1000 = 60%, so every rule passes.
            var passed = rac.Calculate(RACCalculation.ToRACPoints(new IPointD[] { new PointD(95, 1000), new PointD(96, 70), new PointD(174, 600) }.ToList()));
            Assert.True(passed.Status);
            // 400/1000 = 40% fails only the m/z 174 rule.
            var failed = rac.Calculate(RACCalculation.ToRACPoints(new IPointD[] { new PointD(95, 1000), new PointD(96, 70), new PointD(174, 400) }.ToList()));
            Assert.False(failed.Status);
            Assert.Equal(new[] { true, true, false }, failed.Items.Select(item => item.Status));
        }
    }
}
