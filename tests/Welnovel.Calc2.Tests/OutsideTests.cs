using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using OfficeOpenXml;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Xunit;

namespace Welnovel.Calc.Tests
{
    /// <summary>The processes that reach outside the chromatogram: an external program, the host, an .xlsx file.</summary>
    public class OutsideTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own root under the temp folder, removed in Dispose.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "Welnovel.Calc2.Tests." + Guid.NewGuid().ToString("N"));

        public OutsideTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            // ActionDelegate is static. If it stayed set, one test's capture would reach the next.
            PluginHelper.ActionDelegate = null;
            Directory.Delete(_root, true);
        }

        [Fact]
        public void CalcGasStartsWelnovelGas2WithTheSwitchesOfTheSettings()
        {
            // Mono keeps HKEY_LOCAL_MACHINE in the folder MONO_REGISTRY_PATH names.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(_root, "registry"));
            // The program is copied from the test output into its own folder, and the registry
            // value AppFolder points the process at that folder.
            var appFolder = Directory.CreateDirectory(Path.Combine(_root, "Welnovel Gas 2")).FullName;
            var folder = Path.GetDirectoryName(typeof(OutsideTests).Assembly.Location);
            File.Copy(Path.Combine(folder, "Welnovel Gas 2.exe"), Path.Combine(appFolder, "Welnovel Gas 2.exe"));
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Welnovel\Welnovel Gas 2"))
                key.SetValue("AppFolder", appFolder);

            var chromatogram = Signals.Chromatogram(Signals.Channel("FID"));
            // A Cyrillic project folder and settings name check that non-ASCII text reaches the
            // command line unchanged.
            var project = Path.Combine(_root, "Газ");
            // From this path the switches take /P, the folder above .chromatograms, and /I, the
            // file name 3.chrx.
            Signals.Set(chromatogram.Extras, CalcGas.CalcGas.FileName, Path.Combine(project, ".chromatograms", "3.chrx"));
            var process = new Process(CalcGas.CalcGas.id);
            var data = Signals.Data(chromatogram, process);
            var settings = new CalcGas.CalcGasSettings(CalcGas.CalcGas.id, data, process.Extras);

            // Without the name of the gas settings the program is not started.
            Assert.Contains(Signals.RunLogged(data), m => m.Type == MessageType.Error);

            // The same data is run again once the settings are complete.
            settings.CalcType = CalcGas.CalcTypeEnum.C31371P7A;
            settings.GasSettingsName = "Природный газ";
            settings.ChromatogramCount = 2;
            settings.ReportFolder = "R";
            settings.ReportFile = "%Number%.xml";
            Signals.Run(data);

            var file = Path.Combine(appFolder, "Welnovel Gas 2.args");
            // The program runs apart from the test. The loop waits up to 200 × 50 ms = 10 s for
            // its file of arguments, then 100 ms more so the file is fully written before it is
            // read.
            for (var i = 0; i < 200 && !File.Exists(file); i++)
                Thread.Sleep(50);
            Thread.Sleep(100);
            // There is one switch per line. /C comes from CalcType, /N from ChromatogramCount and
            // /S from the gas settings name. /O joins the report folder and file, with %Number%
            // replaced by 3 as in 3.chrx.
            Assert.Equal(
                new[] { "/C=31371P7A", "/P=" + project, "/I=3.chrx", "/N=2", "/S=Природный газ", "/A", @"/O=R\3.xml" },
                File.ReadAllLines(file));
        }

        [Fact]
        public void CombineStreamSavesTheStreamSettingsAndHandsThemToTheHost()
        {
            // SettingsDir is static and points the process at this root. It reads Mine.xml from
            // here and writes Stream.xml beside it.
            CombineStream.CombineStream.SettingsDir = _root;
            var store = new CombineStream.CombineSettingsStore
            {
                Name = "Mine",
                Calculations = new ObservableCollection<CombineStream.CalculationSettings>
                {
                    new CombineStream.CalculationSettings
                    {
                        Id = "Welnovel.Analytic31.Combine",
                        Parameters = new ObservableCollection<CombineStream.Parameter>
                        {
                            new CombineStream.Parameter { Name = "CommonCalibrationChromatograms", Action = Welnovel.Analytic31.Combine.Base.ActionId.SelectChromatograms, Value = "" },
                            new CombineStream.Parameter { Name = "ReportOpen", Value = true },
                        },
                    },
                },
            };
            Serializer.SerializeToXml(store, Path.Combine(_root, "Mine.xml"));
            var chromatogram = Signals.Chromatogram(Signals.Channel("FID"));
            // The project is the folder above .chromatograms, here <root>/P. The chromatogram
            // number 3 comes from 3.chrx.
            chromatogram.Provider = Path.Combine(_root, "P", ".chromatograms", "3.chrx");
            var process = new Process(CombineStream.CombineStream.id);
            var data = Signals.Data(chromatogram, process);
            // The choice of the editor (CombineStream.Process.UI), stored through its settings.
            new CombineStream.CombineStreamSettings(CombineStream.CombineStream.id, data, process.Extras) { CombineSettingsName = "Mine" };
            object handed = null;
            // Only the FillFromCache request is captured; every other action gets null.
            PluginHelper.ActionDelegate = (action, param) => action == PluginHelper.ActionType.FillFromCache ? handed = param : null;

            Signals.Run(data);

            var settings = Assert.IsType<CombineStream.CombineSettingsString>(handed);
            Assert.Equal(Path.Combine(_root, "Stream.xml"), settings.SettingsPath);
            Assert.Equal(Path.Combine(_root, "P"), settings.Project);
            Assert.Equal(3, settings.Package.Chromatogram.Number);
            var parameters = Serializer.DeserializeFromXml<CombineStream.CombineSettingsStore>(settings.SettingsPath).Calculations.Single().Parameters;
            Assert.Equal("3", parameters[0].Value);
            Assert.Equal(false, parameters[1].Value);
        }

        [Fact]
        public void ImportFromExcelAddsAPeakForEachRowOfTheSheet()
        {
            var file = Path.Combine(_root, "components.xlsx");
            // The workbook has a header row, then Метан with a time and a concentration, then Этан
            // with a time and a unit but no concentration.
            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                var sheet = package.Workbook.Worksheets.Add("Компоненты");
                sheet.Cells[1, 1].Value = "Имя";
                sheet.Cells[2, 1].Value = "Метан";
                sheet.Cells[2, 2].Value = 1.5;
                sheet.Cells[2, 3].Value = 90.0;
                sheet.Cells[3, 1].Value = "Этан";
                sheet.Cells[3, 2].Value = 2.5;
                sheet.Cells[3, 4].Value = "% мол.";
                package.Save();
            }
            var chromatogram = Signals.Chromatogram(Signals.Channel("FID"));
            var process = new Process(ImportFromExcel.ImportFromExcel.id);
            var data = Signals.Data(chromatogram, process);
            var settings = new ImportFromExcel.ImportFromExcelSettings(ImportFromExcel.ImportFromExcel.id, data, process.Extras);

            // With no file chosen the process says so and adds nothing.
            settings.InputFile = string.Empty;
            // An empty file name must give an error. The same data is then run again with full
            // settings.
            Assert.Contains(Signals.RunLogged(data), m => m.Type == MessageType.Error);

            settings.InputFile = file;
            settings.Sheet = "Компоненты";
            // FirstRow 2 skips the header in row 1.
            settings.FirstRow = 2;
            settings.ChannelName = "FID";
            settings.Params = new ObservableCollection<ImportFromExcel.Param>
            {
                new ImportFromExcel.Param { Column = "A", Value = ImportFromExcel.ParamName.Name },
                new ImportFromExcel.Param { Column = "B", Value = ImportFromExcel.ParamName.RetTime },
                new ImportFromExcel.Param { Column = "C", Value = ImportFromExcel.ParamName.Conc },
                new ImportFromExcel.Param { Column = "D", Value = ImportFromExcel.ParamName.Unit },
            }.SerializeToBase64String();
            Signals.Run(data);

            var peaks = chromatogram.Channels["FID"].Peaks;
            // Peaks come in the sheet's row order.
            Assert.Equal(new[] { "Метан", "Этан" }, peaks.Select(p => p.Name));
            Assert.Equal(1.5, peaks["Метан"].Retention.Time.Value);
            Assert.Equal(90.0, peaks["Метан"].Concentration.Value);
            Assert.Equal("% мол.", peaks["Этан"].Concentration.Unit);
        }

        [Fact]
        public void ImportFromExcelTakesNumbersAsNamesAndGroups()
        {
            var file = Path.Combine(_root, "groups.xlsx");
            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                var sheet = package.Workbook.Worksheets.Add("Компоненты");
                // These are numeric cells: 1 in the group column and 2 in the name column. Both
                // are expected back as text. There is no header, so FirstRow is 1.
                sheet.Cells[1, 1].Value = "Метан";
                sheet.Cells[1, 2].Value = 1;
                sheet.Cells[2, 1].Value = 2;
                sheet.Cells[2, 2].Value = 2;
                package.Save();
            }
            var chromatogram = Signals.Chromatogram(Signals.Channel("FID"));
            var process = new Process(ImportFromExcel.ImportFromExcel.id);
            var data = Signals.Data(chromatogram, process);
            var settings = new ImportFromExcel.ImportFromExcelSettings(ImportFromExcel.ImportFromExcel.id, data, process.Extras);
            settings.InputFile = file;
            settings.Sheet = "Компоненты";
            settings.FirstRow = 1;
            settings.ChannelName = "FID";
            settings.Params = new ObservableCollection<ImportFromExcel.Param>
            {
                new ImportFromExcel.Param { Column = "A", Value = ImportFromExcel.ParamName.Name },
                new ImportFromExcel.Param { Column = "B", Value = ImportFromExcel.ParamName.Group },
            }.SerializeToBase64String();
            Signals.Run(data);

            var peaks = chromatogram.Channels["FID"].Peaks;
            Assert.Equal(new[] { "Метан", "2" }, peaks.Select(p => p.Name));
            Assert.Equal(new[] { "1", "2" }, peaks.Select(p => p.Group));
        }
    }
}
