using System;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.ChannelSubtraction.Process;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class ChannelSubtractionTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder for the serialized subtrahend.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "proc1-sub-" + Guid.NewGuid().ToString("N"));

        public ChannelSubtractionTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static void AddReper(Channel channel, double time)
        {
            var peak = new Peak { Name = "Reper", Identification = PeakIdentification.Reper, Points = new PeakPoints() };
            peak.Points.Top.Time = time;
            channel.Peaks.Add(peak);
        }

        [Fact]
        public void SubtractsTheChannelOfAnotherChromatogramMatchedByRepers()
        {
            // The subtrahend runs 0.1 min late: its reper at 4.1 min is matched to 4.0 min.
            var blank = Signals.Channel("Blank", shift: 0.1, scale: 0.5);
            AddReper(blank, 4.1);
            var path = Path.Combine(_folder, "blank.chrx");
            ChromatogramPackageSerializer.Serialize(new ChromatogramPackage { Chromatogram = Signals.Chromatogram(blank) }, path, DataFormat.Xml);
            var fid = Signals.Channel("FID");
            AddReper(fid, 4.0);
            var process = new Process("Rennodex.Chromatogram.ChannelSubtraction.Process");
            var settings = new ChannelSubtractionSettings(process.Extras);
            settings.MinuendChannelName.Value = "FID";
            settings.SubtrahendChromatogramPath.Value = path;
            settings.SubtrahendChannelName.Value = "Blank";
            // The difference goes into a new channel of this name. FID itself keeps its samples,
            // as checked at the end.
            settings.DifferenceChannelName.Value = "FID [1]";
            var chromatogram = Signals.Chromatogram(fid);

            Signals.Run(Signals.Data(chromatogram, process));

            Assert.Equal(new[] { "FID", "FID [1]" }, chromatogram.Channels.Select(c => c.Name).ToArray());
            var difference = chromatogram.Channels["FID [1]"];
            // Peaks of the minuend are not carried into the difference.
            Assert.Empty(difference.Peaks);
            // The FID top is 50 above the baseline and the blank's top is 0.5 · 50 = 25, so the
            // difference there is 50 − 25 = 25.
            var top = difference.Samples.TimeToIndex(4.0);
            // Half of each peak is left; the baseline of the matched time is taken away.
            Assert.Equal(25, difference.Samples.Data[top], 0);
            // The minuend must stay as it was: baseline plus 50 at its top.
            Assert.Equal(fid.Samples.Data[top], Signals.Baseline(4.0) + 50, 6);
        }
    }
}
