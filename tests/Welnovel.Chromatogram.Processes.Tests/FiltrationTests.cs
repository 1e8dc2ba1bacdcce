using System.Linq;
using Welnovel.Chromatogram.Filtration.Process;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class FiltrationTests
    {
        private static Channel Spiked(string name)
        {
            var channel = Signals.Channel(name);
            // A spike of 500 on a single sample at 1.0 min.
            channel.Samples.Data[channel.Samples.TimeToIndex(1.0)] += 500;
            return channel;
        }

        [Fact]
        public void MedianFilterSmoothsOnlyTheChannelsChosenInTheEditor()
        {
            var fid = Spiked("FID");
            var tcd = Spiked("TCD");
            var tcdData = tcd.Samples.Data.ToArray();
            var process = new Process(FiltrationMedianProcess.Id);
            // The editor writes the half width and the channel choice through these settings.
            var settings = new FiltrationWindowSettings(process.Extras);
            // The spike covers one sample, so the median brings it back to the baseline. The peak
            // at 2.0 min is wider and keeps its height of 100 within one unit.
            settings.HalfWidth.Value = 2;
            settings.ChannelsToFilter.Value = CommonFiltrationSettings.Append(settings.ChannelsToFilter.Value, "FID");

            Signals.Run(Signals.Data(Signals.Chromatogram(fid, tcd), process));

            var spike = fid.Samples.TimeToIndex(1.0);
            Assert.Equal(Signals.Baseline(1.0), fid.Samples.Data[spike], 2);
            Assert.Equal(Signals.Baseline(1.0) + 500, fid.Samples.BackupData[spike], 2);
            Assert.Equal(100 + Signals.Baseline(2.0), fid.Samples.Data[fid.Samples.TimeToIndex(2.0)], 0);
            // TCD was not chosen, so its samples must stay exactly as they were.
            Assert.Equal(tcdData, tcd.Samples.Data.ToArray());
        }

        [Fact]
        public void FilteringIsSkippedWhenAnotherProcessAlreadyChangedTheSignal()
        {
            var fid = Spiked("FID");
            // After the backup the data is changed by +1 everywhere, so the signal now differs
            // from its backup. The Gauss filter must then leave it as it is.
            fid.Samples.BackupDataIfNeed();
            fid.Samples.Data = fid.Samples.Data.Select(v => v + 1).ToArray();
            var changed = fid.Samples.Data.ToArray();
            var process = new Process(FiltrationGaussProcess.Id);
            new FiltrationWindowSettings(process.Extras).HalfWidth.Value = 3;

            Signals.Run(Signals.Data(Signals.Chromatogram(fid), process, new Process(FiltrationMedianProcess.Id) { IsEnabled = false }));

            Assert.Equal(changed, fid.Samples.Data.ToArray());
        }
    }
}
