using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Analytic31.Gui.Tests
{
    /// <summary>
    /// Applying a standard sample to the open chromatogram while calibrating (Welnovel.Analytic31.ViewModel's
    /// Analytic31View.ApplyStandartSampleExecute): the sample's component concentrations are copied
    /// into the peaks of the same name, and components the chromatogram lacks are added without points.
    /// </summary>
    public class CalibrationTests
    {
        private static Chromatogram.Model.Chromatogram Create(params (string Name, double Concentration)[] peaks)
        {
            var chromatogram = new Chromatogram.Model.Chromatogram();
            var channel = new Channel { Name = "ПИД", IsIntegrable = true };
            foreach (var (name, concentration) in peaks)
            {
                var peak = new Peak { Name = name, Points = new PeakPoints() };
                peak.Concentration.Value = concentration;
                channel.Peaks.Add(peak);
            }
            chromatogram.Channels.Add(channel);
            return chromatogram;
        }

        [Fact]
        public void StandardSampleGivesItsConcentrationsAndAddsTheMissingComponents()
        {
            var standard = Create(("Метан", 5), ("Этан", 2));
            var open = Create(("Метан", 0));
            var param = Logic.CreateDefault(TypeCombine.Standart);
            param.UseClone = false;

            Logic.ProcessBySample(standard, open, param);

            var peaks = open.Channels.Single().Peaks;
            Assert.Equal(5, peaks.Single(a => a.Name == "Метан").Concentration.Value);
            Assert.NotNull(peaks.Single(a => a.Name == "Метан").Points);
            var added = peaks.Single(a => a.Name == "Этан");
            Assert.Equal(2, added.Concentration.Value);
            Assert.Null(added.Points);
        }
    }
}
