using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class CheckupTests
    {
        [Fact]
        public void NoiseProcessMeasuresTheDetectorNoiseOfAnInstrumentTheAllowedValuesDoNotList()
        {
            // A baseline run of the flame ionisation detector: a slope of 0.5 mV/min and a ±0.1 mV ripple.
            var fid = new Channel { Name = "ПИД", IsIntegrable = true };
            fid.Samples.Frequency = Signals.Frequency;
            var data = new double[600 * 20];
            for (var i = 0; i < data.Length; i++)
                data[i] = (Signals.Baseline(fid.Samples.IndexToTime(i)) + (i % 2 == 0 ? 0.1 : -0.1)) / 1000;
            fid.Samples.Data = data;
            var chromatogram = Signals.Chromatogram(fid);
            var noise = new Process(NoiseProcess.ID);
            // The allowed values shipped beside the library give the first instrument by default.
            Assert.Equal("Crystal2000M", new NoiseSettings(new Extras(), chromatogram).InstrumentType);
            new NoiseSettings(noise.Extras, chromatogram).InstrumentType = "Crystal 1000";

            Signals.Run(Signals.Data(chromatogram, noise));

            var channel = new ChannelWrapper(fid);
            Assert.False(double.IsNaN(channel.NoiseInVolts));
            Assert.Equal(0, channel.NoiseNormative);
        }

        /// <summary>
        /// The 3-point median that smooths each channel before its noise is measured takes every
        /// inner sample with its two neighbours.
        /// </summary>
        [Fact]
        public void TheNoiseMedianTakesEachSampleWithItsTwoNeighbours()
        {
            var samples = new double[] { 1, 9, 2, 3 };

            NoiseCalculation.Median(samples);

            Assert.Equal(new double[] { 1, 2, 3, 3 }, samples);
        }

        /// <summary>
        /// The logic under the checkup editor (CheckupProcessUI): its component list is the
        /// chromatogram's peak wrappers as a SensitiveObservableCollection, which reports an edited
        /// component (the editor recounts its checked peaks on it); the values stay in the peaks.
        /// </summary>
        [Fact]
        public void TheEditorsComponentListReportsAnEditedComponentAndKeepsItsValueInThePeak()
        {
            var fid = new Channel { Name = "FID", IsIntegrable = true };
            foreach (var retention in new[] { 2.5, 1.5 })
            {
                var peak = new Peak { Name = "P" + retention, Points = new PeakPoints() };
                peak.Retention.Time.Value = retention;
                fid.Peaks.Add(peak);
            }
            var chromatogram = new Model.Chromatogram();
            chromatogram.Channels.Add(fid);
            var components = new ChromatogramWrapper(chromatogram).Peaks.OrderBy(p => p.Retention.Time.Value).ToSensitiveCollection();
            var changes = new List<string>();
            ((INotifyPropertyChanged)components).PropertyChanged += (sender, args) => changes.Add(args.PropertyName);

            components[0].IsLeading = true;
            components[1].IsCheckup = true;

            Assert.Equal(new[] { "Instance", "Instance" }, changes);
            Assert.True(new ChromatogramWrapper(chromatogram).Peaks.Single(p => p.Name == "P2.5").IsCheckup);
        }
    }
}
