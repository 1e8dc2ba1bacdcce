using System;
using System.Collections.ObjectModel;
using System.Linq;
using Intervals;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Xunit;

namespace Welnovel.Calc.Tests
{
    /// <summary>The processes that change a channel's signal, baseline or peak areas.</summary>
    public class SignalTests
    {
        [Fact]
        public void BaselineLockDrawsEveryPeakOnTheLowestSignalOfTheWindow()
        {
            var channel = Signals.Integrated("FID");
            var process = new Process("Rennodex.Chromatogram.BaselineLock");
            Signals.Set(process.Extras, "Channel", "FID");
            Signals.Set(process.Extras, "BaselineStart", 0.5);
            Signals.Set(process.Extras, "BaselineEnd", 1.0);

            Signals.Run(Signals.Data(Signals.Chromatogram(channel), process));

            // Every found peak must start and end on this one level, the value Signals.Baseline
            // gives at 0.5 min, the window's start. It is compared to 3 decimal places.
            var level = Signals.Baseline(0.5);
            var found = channel.Peaks.Where(p => p.Points != null).ToArray();
            Assert.Equal(3, found.Length);
            Assert.All(found, p => Assert.Equal(level, p.Points.Begin.Response, 3));
            Assert.All(found, p => Assert.Equal(level, p.Points.End.Response, 3));
            Assert.True(channel.IsPeakPointsEdited);
        }

        [Fact]
        public void BaselineLockWithItsStartAfterItsEndLeavesThePeaksAlone()
        {
            var channel = Signals.Integrated("FID");
            // The begin responses are copied before the run, so the last assertion can show that
            // the reversed window changed none of them.
            var begins = channel.Peaks.Where(p => p.Points != null).Select(p => p.Points.Begin.Response).ToArray();
            var process = new Process("Rennodex.Chromatogram.BaselineLock");
            Signals.Set(process.Extras, "Channel", "FID");
            Signals.Set(process.Extras, "BaselineStart", 1.0);
            Signals.Set(process.Extras, "BaselineEnd", 0.5);

            // A start after the end (1.0 > 0.5 min) must end in an error message, not in a redrawn
            // baseline.
            var messages = Signals.RunLogged(Signals.Data(Signals.Chromatogram(channel), process));

            Assert.Contains(messages, m => m.Type == MessageType.Error);
            Assert.Equal(begins, channel.Peaks.Where(p => p.Points != null).Select(p => p.Points.Begin.Response).ToArray());
        }

        [Fact]
        public void IntervalsFoldThePeaksOfAnIntervalIntoItsBasePeak()
        {
            // A and B are components; the peak at 6 min is found but not identified.
            var channel = Signals.Integrated("FID", named: 2);
            var other = channel.Peaks.Single(p => p.Points != null && Math.Abs(p.Points.Top.Time - 6) < 0.1);
            // Both areas are read before the run, because the run moves C's area into B.
            var areaB = channel.Peaks["B"].Calculation.Area;
            var areaC = other.Calculation.Area;
            var process = new Process("Rennodex.Chromatogram.Intervals.Id");
            var data = Signals.Data(Signals.Chromatogram(channel), process);
            // The editor (Intervals.Process.UI) stores the intervals so.
            var intervals = new ObservableCollection<GroupInterval> { new GroupInterval { Name = "B", Detector = "FID", Begin = 3, End = 7 } };
            new IntervalsSettings("Rennodex.Chromatogram.Intervals.Id", data, process.Extras).GroupIntervals = Serializer.SerializeToBase64String(intervals);

            Signals.Run(data);

            // B now holds its own area plus C's. C drops to zero, takes B as its Standard and
            // keeps its former area in FormulaResult.Value9.
            Assert.Equal(areaB + areaC, channel.Peaks["B"].Calculation.Area, 6);
            Assert.Equal(0, other.Calculation.Area);
            Assert.Equal("B", other.Standard);
            Assert.Equal(areaC, other.FormulaResult.Value9, 6);
        }

        [Fact]
        public void IntervalsLeaveTheSameNamedPeakOfAnotherDetectorAlone()
        {
            var channel = Signals.Integrated("FID", named: 2);
            var tcd = Signals.Integrated("TCD", named: 2);
            var areaB = tcd.Peaks["B"].Calculation.Area;
            var process = new Process("Rennodex.Chromatogram.Intervals.Id");
            var data = Signals.Data(Signals.Chromatogram(channel, tcd), process);
            var intervals = new ObservableCollection<GroupInterval> { new GroupInterval { Name = "B", Detector = "FID", Begin = 3, End = 7 } };
            new IntervalsSettings("Rennodex.Chromatogram.Intervals.Id", data, process.Extras).GroupIntervals = Serializer.SerializeToBase64String(intervals);

            Signals.Run(data);

            // The interval names the FID detector, so the TCD peak named B must keep its area.
            Assert.Equal(areaB, tcd.Peaks["B"].Calculation.Area, 6);
        }

        [Fact]
        public void SimDistBlankCorrectionRampsTheGainOfTheBlankChannel()
        {
            var channel = Signals.Channel("Blank");
            // ToArray copies the samples, because the run changes them in place.
            var original = channel.Samples.Data.ToArray();
            var process = new Process("Rennodex.Chromatogram.SimDistBlankCorrection.Id");
            var data = Signals.Data(Signals.Chromatogram(channel), process);
            // The settings object is dropped at once. The run sees only what it writes into
            // process.Extras.
            new SimDistBlankCorrection.SimDistBlankCorrectionSettings(SimDistBlankCorrection.SimDistBlankCorrection.id, data, process.Extras)
            {
                BlankChannelName = "Blank",
                CorrectionBegin = 2,
                CorrectionEnd = 4,
                CorrectionFactor = 2
            };

            Signals.Run(data);

            // 600 samples make one minute, so index 600 is 1 min, 1800 is 3 min and 3600 is 6 min.
            // At 3 min, the middle of the 2-4 min ramp, the expected gain is √2 ≈ 1.414, the
            // geometric mean of 1 and the factor 2. Past 4 min it is the full factor.
            var samples = channel.Samples.Data;
            Assert.Equal(original[600], samples[600], 9);                    // 1 min: before the ramp
            Assert.Equal(original[1800] * Math.Sqrt(2), samples[1800], 6);   // 3 min: half way
            Assert.Equal(original[3600] * 2, samples[3600], 6);              // 6 min: after it
        }
    }
}
