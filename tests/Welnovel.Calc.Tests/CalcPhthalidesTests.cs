using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Calc.Tests
{
    public class CalcPhthalidesTests
    {
        /// <summary>
        /// ISTD must stay first: the sums below skip it with Skip(1).
        /// </summary>
        private static readonly string[] Components =
            { "ISTD", "Малеиновый ангидрид", "Орто-ксилол", "Цитраконовый ангидрид", "Ортотолуиловый альдегид", "Бензойная кислота", "Фталевый ангидрид", "Фталид" };

        private static Chromatogram.Model.Chromatogram Run(ChromatogramPurpose purpose, double area, double concentration)
        {
            var channel = new Channel { Name = "FID", IsIntegrable = true };
            for (var i = 0; i < Components.Length; i++)
            {
                // Peak i has area and concentration both scaled by i + 1, so every component has
                // the same response. Calibration gives area 100 per unit; the analysis at 300
                // gives 3 units.
                channel.Peaks.Add(Signals.Peak(Components[i], i + 1, area * (i + 1)));
                channel.Peaks[Components[i]].Concentration.Value = concentration * (i + 1);
            }
            var chromatogram = Signals.Chromatogram(channel);
            chromatogram.Purpose = purpose;
            return chromatogram;
        }

        [Fact]
        public void ComputesTheMoleFractionsOfThePhthalidesAndRegistersItsReports()
        {
            var analysis = Run(ChromatogramPurpose.Analysis, 300, 0);
            analysis.UserInfo.ManualAmbientPressure = 101.3;
            analysis.UserInfo.ManualAmbientTemperature = 25;
            analysis.Sample.Volume.Value = 10;
            var process = new Process(CalcPhthalides.CalcPhthalides.ID);
            var data = Signals.Data(analysis, process);
            Signals.Set(analysis.Extras, "SumCarbonOxides", 5.0);
            // Every component is calibrated by an external standard run.
            data.Package.Chromatogram.ProcessCalibration.Type = CalibrationType.ExternalStandard;
            // No normalization, no basic component and no response for unknowns, so each mass
            // comes from its own calibration.
            data.Package.Chromatogram.ProcessQuantitation.Norm = 0;
            data.Package.Chromatogram.ProcessQuantitation.Basic = null;
            data.Package.Chromatogram.ProcessQuantitation.Unknowns = DefaultResponse.None;
            data.Package.Chromatograms.Add(Run(ChromatogramPurpose.Calibration, 100, 1));

            Signals.Run(data);

            var peaks = analysis.Channels["FID"].Peaks;
            var phthalide = peaks["Фталид"];
            // The mass that the quantitation (Welnovel.Chromatogram.Quantitation.Process) gave, and its mmol by the molar mass.
            Assert.True(phthalide.Doubles.Value0 > 0);
            // Value0 holds the mass; Value1 holds the mass divided by the molar mass 134.13.
            Assert.Equal(phthalide.Calculation.Concentration.Value, phthalide.Doubles.Value0);
            Assert.Equal(phthalide.Doubles.Value0 / 134.13, phthalide.Doubles.Value1, 12);
            var carbonOxides = 10 * 273 / 298.0 * 5 / 2240;               // reduced gas volume 9.16 l
            Assert.Equal(carbonOxides, analysis.Doubles.Value0, 9);
            var total = peaks.Skip(1).Sum(p => p.Doubles.Value1);
            // The component mole fractions and the carbon-oxide share together make 100 %.
            Assert.Equal(100, peaks.Skip(1).Sum(p => p.Doubles.Value2) + 100 * carbonOxides / (total + carbonOxides), 9);

            ((IPluginInit)PluginFactory.Processes[process]).Init(data, process.Extras);
            // Init registers two report templates, each a report definition.
            Assert.Equal(2, data.ReportTemplates.Count);
            Assert.All(data.ReportTemplates, t => Assert.Contains("<Report", System.Text.Encoding.UTF8.GetString(t.Template)));
        }
    }
}
