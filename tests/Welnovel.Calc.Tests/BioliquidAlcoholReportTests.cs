using System;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Xunit;

namespace Welnovel.Calc.Tests
{
    public class BioliquidAlcoholReportTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets its own folder, which Dispose
        /// removes.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "calc-alcohol-" + Guid.NewGuid().ToString("N"));

        public BioliquidAlcoholReportTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static Channel Channel(double ethanolArea, double propanolArea, double ethanolConcentration = 0)
        {
            var channel = new Channel { Name = "FID", IsIntegrable = true };
            // The process finds its peaks by these names.
            channel.Peaks.Add(Signals.Peak("Этанол", 1.0, ethanolArea));
            channel.Peaks["Этанол"].Concentration.Value = ethanolConcentration;
            // An area of 0 leaves out the propanol peak, as in the blank run without the internal
            // standard.
            if (propanolArea > 0)
                channel.Peaks.Add(Signals.Peak("Пропанол", 1.5, propanolArea));
            return channel;
        }

        [Fact]
        public void ComputesTheEthanolOfBloodAgainstThePropanolStandard()
        {
            // The run without the internal standard (number 7) lies beside the analysed run.
            var blank = Signals.Chromatogram(Channel(100, 0));
            // The file name 0007 matches WithoutISTD 7. It sits in the same folder as the analysed
            // run 0008, which the process finds through the Provider path.
            ChromatogramPackageSerializer.Serialize(new ChromatogramPackage { Chromatogram = blank }, Path.Combine(_folder, "0007.chrx"), DataFormat.Xml);

            var analysis = Signals.Chromatogram(Channel(300, 600));
            analysis.Purpose = ChromatogramPurpose.Analysis;
            analysis.Provider = "file:" + Path.Combine(_folder, "0008.chrx");
            var process = new Process("Rennodex.Chromatogram.BioliquidAlcoholReport.Id");
            var database = Path.Combine(_folder, "Database.mdb");
            Signals.Set(process.Extras, "DataBase", database);
            var data = Signals.Data(analysis, process);
            Signals.Set(analysis.Extras, "WithoutISTD", 7);
            // "1" is the BioliquidType that leads the result string checked below.
            Signals.Set(analysis.Extras, "BioliquidType", "1");
            // The calibration run: ethanol 0.5 at half the propanol area gives the factor 0.5 * 2 = 1.
            data.Package.Chromatograms.Add(Signals.Chromatogram(Channel(100, 200, 0.5)));

            // The patient record then goes to the Access file through Jet OLEDB, which Mono lacks.
            Record.Exception(() => Signals.RunLogged(data));

            // Blood 0.95 * factor 1 * ethanol 300 / propanol 600.
            Assert.Equal(0.475, analysis.Channels["FID"].Peaks["Этанол"].Calculation.Concentration.Value, 9);
            // These results are set even though the database write throws.
            Assert.Equal(0.475, analysis.Doubles.Value0, 9);
            Assert.StartsWith("1|FID|", analysis.Strings.Value0);
            Assert.True(File.Exists(database));
        }

        [Fact]
        public void InitInstallsAndRegistersTheReportTemplate()
        {
            var process = new Process("Rennodex.Chromatogram.BioliquidAlcoholReport.Id");
            var data = Signals.Data(Signals.Chromatogram(), process);
            var root = Analytic3DataPath.TmpRoot;
            // TmpRoot is redirected so the template is installed in the test folder, and it is
            // restored even if Init throws.
            Analytic3DataPath.TmpRoot = _folder;
            try
            {
                ((IPluginInit)PluginFactory.Processes[process]).Init(data, process.Extras);
            }
            finally
            {
                Analytic3DataPath.TmpRoot = root;
            }

            var template = data.ReportTemplates.Single();
            var file = Path.Combine(_folder, "Templates", "Welnovel.Analytic31.Calculation.CalculationMiddle", template.Name + ".frx");
            // The installed file holds exactly the bytes of the registered template.
            Assert.Equal(template.Template, File.ReadAllBytes(file));
        }
    }
}
