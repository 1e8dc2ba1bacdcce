using System.Linq;
using Welnovel.Chromatogram.BaselineCorrection.Process;
using Welnovel.Chromatogram.BaselineCorrection.Process.Classes;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Chromatogram.Processes.Tests
{
    public class BaselineCorrectionTests
    {
        [Fact]
        public void CutsThePeakChosenInTheEditorDownToTheBaseline()
        {
            // The synthetic trace has peak A at 2.0 min, B at 4.0 min and C at 6.0 min on the
            // baseline 1 + 0.5·t.
            var channel = Signals.Channel("FID");
            // This copy is taken before the run, and the first assertion expects the untouched
            // samples to be kept in BackupData.
            var original = channel.Samples.Data.ToArray();
            var process = new Process("Rennodex.Chromatogram.BaselineCorrection.Process");
            // The editor adds its actions to these settings, which store them in the process extras.
            new BaseLineCorrectionSettings(process.Extras).Actions.Add(new CorrectionAction
            {
                Detector = "FID",
                CorrectionType = CorrectionType.CutPeaks,
                BeginInterval = 3.7,
                EndInterval = 4.3
            });

            Signals.Run(Signals.Data(Signals.Chromatogram(channel), process));

            Assert.Equal(original, channel.Samples.BackupData.ToArray());
            // Peak B tops at 4.0 min with height 50 and a sigma of 3 s, so the 3.7–4.3 window
            // spans ±6 sigma. After the cut, the sample there must equal the baseline value 1 +
            // 0.5·4 = 3.0 to two decimals.
            var top = channel.Samples.TimeToIndex(4.0);
            Assert.Equal(Signals.Baseline(4.0), channel.Samples.Data[top], 2);
            // Peak A at 2.0 min is outside the window and must stay exactly as it was.
            var other = channel.Samples.TimeToIndex(2.0);
            Assert.Equal(original[other], channel.Samples.Data[other]);
        }

        [Fact]
        public void KeepsTheCutPeakWhenALaterInversionShiftsTheSignalAfterIt()
        {
            var channel = Signals.Channel("FID");
            var process = new Process("Rennodex.Chromatogram.BaselineCorrection.Process");
            var actions = new BaseLineCorrectionSettings(process.Extras).Actions;
            actions.Add(new CorrectionAction { Detector = "FID", CorrectionType = CorrectionType.CutPeaks, BeginInterval = 3.7, EndInterval = 4.3 });
            actions.Add(new CorrectionAction { Detector = "FID", CorrectionType = CorrectionType.Inversion, BeginInterval = 0.5, EndInterval = 1.0 });

            Signals.Run(Signals.Data(Signals.Chromatogram(channel), process));

            // The inversion shifts the whole tail by one amount, so the cut peak stays on the baseline.
            var rise = channel.Samples.Data[channel.Samples.TimeToIndex(4.0)] - channel.Samples.Data[channel.Samples.TimeToIndex(3.5)];
            // At 3.5 min peak B adds only about 50·e^-50, so the expected rise is the bare
            // baseline, 3.0 − 2.75 = 0.25.
            Assert.Equal(Signals.Baseline(4.0) - Signals.Baseline(3.5), rise, 2);
        }
    }
}
