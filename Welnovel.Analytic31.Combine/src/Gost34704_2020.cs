/*
 * Computes a methane number from a chromatogram and returns it as a report section.
 * GetReportSection first checks the result of CombineHelper.Md5Hash. It then gathers peaks, either
 * from another calculation's output or straight from the chromatogram, attaches reference data and
 * fills in missing concentrations. Next it simplifies the composition and passes the methane,
 * ethane, propane, butane and CO2 fractions to SolverMn. The result goes to the report through
 * MnToReport, to the shared results on CombineData, and optionally to a CSV history row. The
 * static _calcName is shared by all calls and is overwritten at the start of each GetReportSection
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.ReportHelper;
using OfficeOpenXml;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>Расчёт расчётного метода в соответствии с ГОСТ 34704-2020.</summary>
    public class Gost34704_2020
    {
        /// <summary>Описатель расчётного метода.</summary>
        public const string Id = "Gost34704_2020";

        /// <summary>Хэш-сумма для данного файла.</summary>
        public const string HashSigned = "9acca8c5f2b704c49a69708eb737a7e4";

        /// <summary>Имя библиотеки, содержащей этот тип.</summary>
        public const string DllName = "Welnovel.Analytic31.Gost34704_2020.dll";

        /// <summary>
        /// Holds the calculation name for the current GetReportSection call; every settings lookup
        /// in that call is keyed by it.
        /// </summary>
        private static string _calcName;

        /// <summary>Настройки по умолчанию.</summary>
        public static CalculationSettings DefaultSettings()
        {
            // A new settings object is built on each call. The parameter names below are the keys
            // that GetReportSection later reads, so renaming one here breaks that lookup.
            CalculationSettings calc = new CalculationSettings();
            calc.Id = Id;
            calc.Ids = new [] {Id};
            calc.Version = 3;
            calc.IsActive = true;
            calc.IsEnabled = true;
            // The reference file and input source are locked, and concentrations default to molar
            // percent.
            calc.Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
            {
                new Parameter {Name = "CommonReference", IsLock = true, Action = ActionId.ReferenceFile, Value = Properties.Resources.CommonEmbedded},
                new Parameter {Name = "CommonInputDataFromCalc", Value = Properties.Resources.MenuChromatograms, Action = ActionId.TypeChrom, IsLock = true},
                new Parameter {Name = "CommonConcType", Value = ConcType.Molar},
                new Parameter {Name = "CommonConcUnit", Value = ConcUnit.Percent},
                new Parameter {Name = "CommonNewPdfPage", Value = true},
            };
            return calc;
        }

        /// <summary>Метод получения раздела отчёта из расчётных данных.</summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // The returned pair's Key tells whether the check passed, and Value.Value carries the
            // text written to the report when it did not.
            var hash = CombineHelper.Md5Hash(DllName, HashSigned);
            _calcName = calcName;
            // The section is built before any check, so every early return still yields a named
            // section with one subsection ready for messages.
            var section = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection> {new ReportSubSection {Messages = new Cells()}},
                Messages = new Cells()
            };

            // When the check fails, the error goes into the first subsection and no calculation
            // runs.
            if (!hash.Key)
            {
                var subSection = section.SubSections?.FirstOrDefault();
                subSection?.Messages.AddCellError(hash.Value.Value?.ToString());
                return section;
            }

            // A chromatogram number of 0 means none is selected, so an empty section with that
            // message is returned.
            if (data.Package.Chromatogram.Number == 0) return section.ReturnEmptySection(Properties.Resources.NotSelectedChromatograms);
            // вывод исходных данных
            section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName));
            // This is the name of the calculation whose output supplies the peaks, or an empty
            // string when the setting is absent.
            var inputData = CombineBase.GetValue<string>(settings.Calculations, _calcName, "CommonInputDataFromCalc", "");
            // коллекция хроматограмм и эталонов
            var allPeaks = CombineHelper.GetInputData(data, inputData, out bool isOk);
            // With no peaks from the source, the chromatogram's own peaks are used. A warning is
            // added only when the chosen source was not the chromatograms entry, because only then
            // does the fallback differ from what was asked.
            if (allPeaks == null || allPeaks.Count < 1)
            {
                allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.None);
                if (inputData != Properties.Resources.MenuChromatograms) section.Messages.AddCell(string.Format(Properties.Resources.MessageErrorGetInputData, inputData), CellStyle.BoldError, "R");
            }
            // These are the reference fields that GetReferenceData copies into each peak.
            var templates = new[]
            {
                "Formula",
                "CarbonAtomsNumber",
                "MolarMass",
                "Temperatures2CompressFactors",
                "Temperatures2SumFactors",
            };
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, templates, allPeaks, true);
            section.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, allPeaks));
            // A missing ConcVolume counts as NaN, so molar-mass-based volume concentrations are
            // computed only when no peak has a numeric one.
            if (allPeaks.Count(p => !double.IsNaN(p.ConcVolume?.Value ?? double.NaN)) < 1)
                allPeaks = CombineHelper.GetMolarMassVolumeConc(allPeaks, settings.Calculations, Id, _calcName);
            DataPreparation.ReCalcConc2(allPeaks, DataPreparation.IsAverageWithoutZero);

            // The four hydrocarbons are read from this simplified set, while CO2 is read from the
            // full peak list.
            var allSimpPeaks = Gost34704_2020ex.SimplifyComposition(allPeaks, Properties.Resources.Gost34704Buthane);

            // A component that is absent counts as 0, so a sample without it still reaches the
            // solver.
            var methane = allSimpPeaks.FirstOrDefault(p => p.ChemFormula?.Formula == "CH4")?.ConcVolume ?? 0;
            var ethane = allSimpPeaks.FirstOrDefault(p => p.ChemFormula?.Formula == "C2H6")?.ConcVolume ?? 0;
            var propane = allSimpPeaks.FirstOrDefault(p => p.ChemFormula?.Formula == "C3H8")?.ConcVolume ?? 0;
            var butane = allSimpPeaks.FirstOrDefault(p => p.ChemFormula?.Formula == "C4H10")?.ConcVolume ?? 0;
            var co2 = allPeaks.FirstOrDefault(p => p.ChemFormula?.Formula == "CO2")?.ConcVolume?.Value ?? 0;

            var solver = new SolverMn.SolverMn();

            // Init runs before FindFast on the same solver instance.
            solver.Init();
            SolverMn.Gost34704Result result;
            // Any exception from the solver gives a null result. The report then shows a dash plus
            // an error line, and NaN is stored as the result.
            try
            {
                result = solver.FindFast(methane, ethane, propane, butane, co2);
            }
            catch
            {
                result = null;
            } 
            section.AddSubSection(MnToReport(result));
            // передаём результат в общую енергосводку
            data.AddResult(_calcName, result?.Methane ?? double.NaN);
            data.AddAllPeaksResult(_calcName, allPeaks);
            // History is written only when the settings request it, and a failed solve is recorded
            // as NaN.
            if (CombineHelper.IsNeedSaveHistory(settings.Calculations)) Export2History(data, result?.Methane ?? double.NaN, calcName);
            return section;
        }

        #region Контрольные операции
        /// <summary>Вывод данных в отчёт.</summary>
        private static ReportSubSection MnToReport(SolverMn.Gost34704Result result)
        {
            // The value is formatted with F0 and followed by ±1. With no result, a dash replaces
            // the value and the error text becomes a second message.
            var mn = result != null
                ? string.Format(Properties.Resources.Gost34704MethaneNumber, result.Methane.Round("F0"), "±1")
                : string.Format(Properties.Resources.Gost34704MethaneNumber, "–", "");
            var subSection = new ReportSubSection
            {
                Name = Properties.Resources.Gost34704Result,
                Style = TableStyle.Italic,
                Messages = result != null ? new Cells(new[] { mn }) : new Cells(new[] { mn, Properties.Resources.Gost34704Error })
            };
            return subSection;
        }

        /// <summary>
        /// Writes the embedded workbook for the current mix number to templateFile, replacing any
        /// file already there. It fills the worksheet named for that mix: CH4, C2H6, C3H8 and C4H10
        /// go into B45–B48 and CO2 into B51. It returns false without writing any cells when that
        /// worksheet is not in the workbook.
        /// </summary>
        private static bool IsCorrectAddInTemplate(string templateFile, List<PeakWrapper> allPeaks, List<Gost34704PeakWrapper> allSimpPeaks, Reference.ReferencePackage reference)
        {
            var templateWsName = $"Gost34704_2020_Mix{Gost34704_2020ex.MixNumber}";
            var wsName = $"MNCalc-Mix{Gost34704_2020ex.MixNumber}";
            var templateArray = Properties.Resources.ResourceManager.GetObject(templateWsName) as byte[];
            System.IO.File.WriteAllBytes(templateFile, templateArray);
            var ex = new ExcelPackage(new System.IO.FileInfo(templateFile));
            var ws = ex.Workbook.Worksheets[wsName];
            if (ws == null) return false;

            foreach (var simpPeak in allSimpPeaks)
            {
                var concUmol = simpPeak.ConcVolume;
                var cell = "";
                switch (simpPeak.ChemFormula.Formula)
                {
                    case "CH4":
                        cell = "B45";
                        break;
                    case "C2H6":
                        cell = "B46";
                        break;
                    case "C3H8":
                        cell = "B47";
                        break;
                    case "C4H10":
                        cell = "B48";
                        break;
                }

                ws.Cells[cell].Value = concUmol;
            }

            var co2 = allPeaks.FirstOrDefault(p => p.ChemFormula.Formula == "CO2");
            if (co2 != null)
            {
                ws.Cells["B51"].Value = co2.ConcVolume.Value;
            }

            // The package is saved back to templateFile, the same file it was opened from.
            ex.Save();
            ex.Dispose();

            return true;
        }
        #endregion

        #region History
        private static void Export2History(CombineData data, double result, string calcName)
        {
            var number = data.Package.Chromatogram.Number;
            var titles = new[] { "Date", "Number", "MethaneNumber" };
            // The row matches the titles in order: the analysis date in a fixed format, the
            // chromatogram number, and the result with the R format. The header and the row are
            // each joined with semicolons.
            var values = new[] { data.Package.Chromatogram.AnalyseDate.ToString("yyyy-MM-dd HH:mm:ss"), number.ToString(), result.ToString("R") };
            var csvRow = new[] { string.Join(";", titles), string.Join(";", values) };
            CombineHelper.SaveHistory(data, csvRow, calcName);
        }
        #endregion

    }
}
