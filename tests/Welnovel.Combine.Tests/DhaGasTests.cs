/*
 * Runs Combine calculation sections end to end. Each test builds settings around one section's
 * defaults, writes its handbook of components under the data root, and adds runs made by the
 * shared CombineFolder fixture to a package. It then runs the planner and reads the report section
 * named by the section's Id. The GOST 31371 test also calls the section's preparation, calibration
 * and concentration helpers directly, in that order. The fixture instance, with its project and
 * data root, is shared by every test in the class, and sections with the same Id write their
 * handbook to the same directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using Welnovel.Analytic31.Combine;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using Xunit;

namespace Welnovel.Combine.Tests
{
    /// <summary>DHA, natural gas by GOST 31371, the settings file Combine writes and CombineStream.Process reads, the Excel import.</summary>
    public class DhaGasTests : IClassFixture<CombineFolder>
    {
        /// <summary>
        /// Provides the project path, a scratch root and the Gas run builder used by every test.
        /// </summary>
        private readonly CombineFolder _folder;

        public DhaGasTests(CombineFolder folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// Component details are stored as strings in Extras. Sensitivity "1" keeps each mass
        /// percent equal to the share given to the run, so 60 and 40 read back unchanged.
        /// </summary>
        private static Component Hydrocarbon(string name, string formula, double molarMass, string group, string density)
        {
            var component = new Component { Names = { name }, Formula = formula, MolarMass = molarMass, BoilingTemperature = 36.1 };
            component.Extras["Group"] = group;
            component.Extras["Density"] = density;
            component.Extras["Sensitivity"] = "1";
            return component;
        }

        /// <summary>Writes the handbook of a DHA standard into the data root and points its CommonReference at it.</summary>
        private static void Reference(CalculationSettings calculation, params Component[] components)
        {
            var reference = new ReferencePackage();
            foreach (var c in components)
                reference.Components.Add(c);
            // The section finds this file only through its CommonReference parameter. First throws
            // if the defaults lack that parameter.
            var dir = Path.Combine(Analytic3DataPath.References, calculation.Id);
            Directory.CreateDirectory(dir);
            reference.Serialize(Path.Combine(dir, "dha.ref"));
            calculation.Parameters.First(p => p.Name == "CommonReference").Value = "dha.ref";
        }

        private static ReportSection Run(HandedCombineSettings settings, string id)
        {
            // Single throws unless exactly one report section carries the requested name.
            var data = (CombineData)new CombineExtension().PlannerCalc(settings, null).Result;
            return data.ReportSections.Single(s => s.Name == id);
        }

        [Fact]
        public void DhaGroupsTheGasolineByItsHandbook()
        {
            var settings = new HandedCombineSettings { Project = _folder.Project };
            var dha = Astm6729_20.DefaultSettings();
            settings.Calculations.Add(dha);
            Reference(dha, Hydrocarbon("н-пентан", "C5H12", 72.15, "Paraffins", "0.626"), Hydrocarbon("толуол", "C7H8", 92.14, "Aromatics", "0.867"));
            settings.Package = new ChromatogramPackage { Chromatogram = _folder.Gas(1, Tuple.Create("н-пентан", 60.0), Tuple.Create("толуол", 40.0)) };

            var section = Run(settings, Astm6729_20.Id);

            // Mass percents by group (sensitivity 1): paraffins 60, aromatics 40 of 100.
            var total = section.SubSections.First(s => s.Id == "GrCompMass").Table.Last();
            // The last row of GrCompMass is the total. Its first cell is skipped, the next four
            // are the group columns and the last is the sum. Paraffins (60) fill the first group
            // column, aromatics (40) the fourth, and 60 + 40 gives "100.000".
            Assert.Equal(new[] { "60.000", "0.000", "0.000", "40.000" }, total.Skip(1).Take(4).Select(c => c.GetValue()));
            Assert.Equal("100.000", total.Last().GetValue());
            Assert.Contains("%Carbon", section.SubSections.First(s => s.Id == "GrCompChem").Messages.Single().GetValue());
        }

        [Fact]
        public void DhaPeaksByGroupsKeepEachRunsValueUnderItsOwnColumn()
        {
            var settings = new HandedCombineSettings { Project = _folder.Project };
            var dha = Astm6729_20.DefaultSettings();
            settings.Calculations.Add(dha);
            Reference(dha, Hydrocarbon("н-пентан", "C5H12", 72.15, "Paraffins", "0.626"), Hydrocarbon("толуол", "C7H8", 92.14, "Aromatics", "0.867"), Hydrocarbon("гексен-1", "C6H12", 84.16, "Olefins", "0.673"));
            settings.Package = new ChromatogramPackage { Chromatogram = _folder.Gas(1, Tuple.Create("н-пентан", 30.0), Tuple.Create("толуол", 40.0), Tuple.Create("гексен-1", 30.0)) };
            // The package holds three runs in the order 1, 2, 3, and the per-run columns follow
            // that order.
            settings.Package.AddChromatogram(_folder.Gas(2, Tuple.Create("н-пентан", 40.0), Tuple.Create("гексен-1", 60.0)));
            settings.Package.AddChromatogram(_folder.Gas(3, Tuple.Create("н-пентан", 20.0), Tuple.Create("толуол", 30.0), Tuple.Create("гексен-1", 50.0)));

            var section = Run(settings, Astm6729_20.Id);

            // Toluene is absent from run #2: its mass percents read 40, 0, 30 under #1, #2, #3. The
            // olefins average above 45 % by mass, where the repeatability table has no R ("-").
            var toluene = section.SubSections.Single(s => s.Name == "DhaPeaksGroups").Table.Single(r => r[2].GetValue() == "толуол");
            // The compound's name is in column 2 and its three runs are in columns 3 to 5. Run 2
            // has no toluene, so its cell reads 0.
            Assert.Equal(new[] { "40.000", "0.000", "30.000" }, toluene.Skip(3).Take(3).Select(c => c.GetValue()));
        }

        [Fact]
        public void DhaWithAnEmptyHandbookGivesOnlyItsError()
        {
            var settings = new HandedCombineSettings { Project = _folder.Project };
            settings.Calculations.Add(Astm6729_20.DefaultSettings());
            settings.Package = new ChromatogramPackage { Chromatogram = _folder.Gas(1, Tuple.Create("н-пентан", 60.0)) };

            var section = Run(settings, Astm6729_20.Id);

            // With no handbook, the section gives exactly one message and stops before building
            // its group tables.
            Assert.Equal("DhaEmptyHandbook", section.Messages.Single().GetValue());
            Assert.DoesNotContain(section.SubSections, s => s.Id == "GrCompMass");
        }

        [Fact]
        public void NaturalGasByGost31371()
        {
            var settings = new HandedCombineSettings { Project = _folder.Project };
            settings.Calculations.Add(Gost31371_7_2020.DefaultSettings());
            var calibration = _folder.Gas(1, Tuple.Create("метан", 90.0), Tuple.Create("этан", 5.0));
            // Marks this run as the calibration. Each peak's certified concentration is set to its
            // calculated value with Delta 0.1, giving 90 for methane and 5 for ethane.
            calibration.Purpose = ChromatogramPurpose.Calibration;
            foreach (var peak in calibration.Channels[0].Peaks)
                peak.Concentration = new PeakConcentration { Value = peak.Calculation.Concentration.Value, Delta = 0.1 };
            var sample = _folder.Gas(2, Tuple.Create("метан", 95.0), Tuple.Create("этан", 4.0));
            settings.Package = new ChromatogramPackage { Chromatogram = sample };
            settings.Package.AddChromatogram(calibration);

            // The section's own library (Welnovel.Analytic31.Gost31371_7_2020.dll) is absent, so its
            // MD5 self-check refuses the report section.
            var section = Run(settings, Gost31371_7_2020.Id);
            Assert.StartsWith("HashIncorrect", section.SubSections.Single().Messages.Single().GetValue());

            // Behind it, method A: K = c * V / area from the calibration run, then c = area * K / V.
            var data = DataPreparation.PreparationProcess(new CombineData(settings.Package, _folder.Project), settings);
            data.References.Add(Gost31371_7_2020.Id, new List<Component>());
            var calibrated = DataPreparation.GetAllPeaks(new[] { calibration }, settings);
            // Fills the calibrated peaks from the calibration run; the concentration step below
            // reads them through the provider.
            Gost31371_7_2020ex.GetCalibratedPeaksMethodAorB(data, settings, new List<Welnovel.Chromatogram.Model.Chromatogram> { calibration }, calibrated);
            var provider = new Gost31371DataProvider
            {
                AllPeaks = DataPreparation.GetAllPeaks(new[] { sample }, settings),
                AllCalibratedPeaks = calibrated,
                AnalysedPeakIndividualParameters = new Gost31371IndividualParametersInGroups(data, Gost31371_7_2020.Id, new List<PeakWrapper>(), calibrated, false)
            };
            Gost31371_7_2020ex.CalcConcentrationMethodAorB(data, settings, provider, false);

            // The calculated values must match those given to the sample run, 95 and 4, to nine
            // decimal places. Methane is read from Conc and ethane from Conc2.
            Assert.Equal(95.0, provider.AllPeaks.Single(p => p.Name == "метан").Conc.Value, 9);
            Assert.Equal(4.0, provider.AllPeaks.Single(p => p.Name == "этан").Conc2.Value, 9);
        }

        [Fact]
        public void CombineStreamReadsTheSettingsFileCombineSaved()
        {
            // The editor (Welnovel.Analytic31.Combine.SettingsEdit) adds a DHA standard with its parent section and saves the set.
            var settings = new CombineSettings();
            settings.Calculations.Add(Dha.DefaultSettings());
            settings.Calculations.Add(settings.GetCalculationSettings(Astm6729_20.Id));
            // Records whether the shared SpecialCalcs directory existed, so the finally block
            // removes it only if this test created it and left it empty.
            var settingsDirBefore = Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Welnovel\Analytic31\SpecialCalcs"));
            var name = "combine-dha-" + Guid.NewGuid().ToString("N");
            var file = Path.Combine(CombineHelper.SettingsDir, name + ".xml");
            var lastUsed = Path.Combine(CombineHelper.SettingsDir, "LastUsed.csv");
            // Saving may rewrite the machine-wide LastUsed.csv. A byte copy is kept so the finally
            // block can restore it, or delete it if it did not exist before.
            var lastUsedBefore = File.Exists(lastUsed) ? File.ReadAllBytes(lastUsed) : null;
            try
            {
                CombineHelper.SaveSettings(settings, _folder.Project, name);

                // CombineStream reads it as its Run does; actions beyond its own first 16
                // (ComplexSelectorControl...) are Combine's ActionId names.
                var store = Serializer.DeserializeFromXml<CombineStream.CombineSettingsStore>(file);
                var sections = store.Calculations.Select(c => c.Id).ToList();
                Assert.Contains(Astm6729_20.Id, sections);
                Assert.Contains(Dha.Id, sections);
                // The parameter's Action must come back as ComplexSelectorControl; Single throws
                // if the parameter is missing or repeated.
                Assert.Equal(ActionId.ComplexSelectorControl, store.Calculations.Single(c => c.Id == Astm6729_20.Id).Parameters.Single(p => p.Name == "DhaDetailedReportSections").Action);
            }
            finally
            {
                File.Delete(file);
                if (lastUsedBefore == null) File.Delete(lastUsed);
                else File.WriteAllBytes(lastUsed, lastUsedBefore);
                if (!settingsDirBefore && !Directory.EnumerateFileSystemEntries(CombineHelper.SettingsDir).Any()) Directory.Delete(CombineHelper.SettingsDir);
            }
        }

        [Fact]
        public void ExcelTemplateOfTheEditorIsImported()
        {
            // The layout of the editor's "template" (Welnovel.Analytic31.Combine.SettingsEdit's SelectAndEditFile), filled with one peak.
            var xlsx = Path.Combine(_folder.Root, "import.xlsx");
            // The EPPlus workbook is written to disk only by Save.
            using (var package = new ExcelPackage(new FileInfo(xlsx)))
            {
                var sheet = package.Workbook.Worksheets.Add("1");
                // Labels go in column 1 with their values in column 2. "*peaks" opens a header row
                // and peak rows, and "*channels" opens the channel block.
                sheet.Cells[3, 1].Value = "sample";
                sheet.Cells[3, 2].Value = "Газ 7";
                sheet.Cells[4, 1].Value = "volume";
                sheet.Cells[4, 2].Value = 0.5;
                sheet.Cells[6, 1].Value = "*peaks";
                var headers = new[] { "number", "name", "group", "timeStd", "time", "area", "height", "conc", "uncert", "concStd", "uncertStd", "identification", "detector" };
                for (var i = 0; i < headers.Length; i++)
                    sheet.Cells[7, i + 1].Value = headers[i];
                // Values sit under the matching header columns: number 1, name 2, area 6, conc 8,
                // identification 12, detector 13.
                sheet.Cells[8, 1].Value = 1.0;
                sheet.Cells[8, 2].Value = "метан";
                sheet.Cells[8, 6].Value = 1234.0;
                sheet.Cells[8, 8].Value = 95.0;
                sheet.Cells[8, 12].Value = "reper";
                // The detector name matches the channel listed under "*channels", and the peak is
                // then found in the channel of that name.
                sheet.Cells[8, 13].Value = "FID-1";
                sheet.Cells[9, 1].Value = "*channels";
                sheet.Cells[10, 1].Value = "FID-1";
                sheet.Cells[11, 1].Value = 25.0;
                package.Save();
            }
            var settings = new CombineSettings();
            // The import reads the workbook path from DataPreparation's XlsxFile parameter. First
            // throws if that section or parameter is missing.
            settings.Calculations.First(c => c.Id == DataPreparation.Id).Parameters.First(p => p.Name == CombineBase.XlsxFile).Value = xlsx;
            var data = new CombineData(new ChromatogramPackage(), _folder.Project);

            // The sheet describes a single run, so Single expects exactly one chromatogram.
            var chromatogram = settings.Calculations.CreateDataFromXlsx(data).Single();

            Assert.Equal("Газ 7", chromatogram.Sample.Name);
            Assert.Equal(0.5, chromatogram.Sample.Volume.Value);
            var peak = chromatogram.Channels.Single(c => c.Name == "FID-1").Peaks.Single();
            Assert.Equal("метан", peak.Name);
            Assert.Equal(1234.0, peak.Calculation.Area);
            Assert.Equal(95.0, peak.Calculation.Concentration.Value);
            // The text "reper" in the identification column must map to PeakIdentification.Reper.
            Assert.Equal(PeakIdentification.Reper, peak.Identification);
        }
    }
}
