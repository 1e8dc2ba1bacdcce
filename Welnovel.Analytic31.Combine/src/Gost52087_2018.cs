/*
 * Builds one report section for the gasoline composition calculation: a table of individual
 * components with totals and a motor octane estimate, and a table of four component groups.
 * GetReportSection must run first because it stores the calculation name in the static _calcName,
 * which both table builders read for rounding. It gathers peaks, loads reference extras, adds the
 * subsections and errors, and finally stores the peaks in the data results. CompositionGroup
 * writes Group onto the shared peak objects before they are stored. IsUnsaturatedComponent
 * classifies formulas for the unsaturated total.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost52087_2018
    {
        /// <summary>
        /// Уникальный идентификатор расчета-отчета ГОСТ 52087-2018 (ASTM D 6729)
        /// </summary>
        public const string Id = "Gost52087_2018";
        /// <summary>
        /// Версия расчета-отчета
        /// </summary>
        public const int Version = 1;

        /// <summary>
        /// Overwritten on every GetReportSection call and shared across all calls, because it is
        /// static. The private builders rely on it already being set.
        /// </summary>
        static string _calcName;

        /// <summary>
        /// Параметры расчета по умолчанию
        /// </summary>
        /// <returns>Параметры</returns>
        public static CalculationSettings DefaultSettings()
        {
            // Returns a new settings object on each call, with three parameters: a locked embedded
            // reference, locked "F4" rounding, and a new-PDF-page flag that defaults to true.
            return new CalculationSettings
            {
                Id = Id,
                Version = 2,
                IsActive = true,
                IsEnabled = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        Name = "CommonReference",
                        IsLock = true,
                        Action = ActionId.ReferenceEmbedded,
                        Value = Resources.CommonEmbedded
                    }
                    ,
                    new Parameter
                    {
                        Name = "CommonRounding",
                        Value = "F4",
                        Action = ActionId.Rounding,
                        IsLock = true
                    }
                    ,
                    new Parameter
                    {
                        Name = "CommonNewPdfPage",
                        Value = true
                    }
                }
            };
        }

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;
            ReportSection section = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = settings.Calculations.IsNewPage(_calcName),
                SubSections = new List<ReportSubSection>()
            };

            // A chromatogram number of 0 returns a section with only a message. No peaks are
            // gathered and no results are stored in that case.
            if (data.Package.Chromatogram.Number == 0)
            {
                return section.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }
            // ReSharper disable once RedundantArgumentDefaultValue
            List<PeakWrapper> allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.SelectedAll);

            // Reference fields to load. "Formula" and "OctaneNumberMotor" match the per-peak
            // lookups made in CompositionIndividual.
            var referenceExtras = new[] { "Formula", "OctaneNumberMotor", "Extras" };

            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, referenceExtras, allPeaks, true);

            //В эталоне не найдены следующие компоненты разделения
            section.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, new List<PeakWrapper>[] { allPeaks }));

            section.AddSubSection(CompositionIndividual(data, allPeaks, settings));

            // Must run before AddAllPeaksResult below, so that the stored peaks already carry the
            // Group values assigned here.
            section.AddSubSection(CompositionGroup(data, allPeaks, settings));

            // Ошибки в результатах расчета для калибровки и для хроматограмм. Add PeakErrors
            CombineHelper.AddErrors2ReportSection(data, _calcName, section, true);

            CombineBase.OutputTestData(data, settings.IsTestMode, allPeaks, Id, "");

            data.AddAllPeaksResult(Id, allPeaks);

            return section;
        }

        /// <summary>
        /// Lists every peak on the current chromatogram with its mass percent, then adds rows for
        /// the total and the unsaturated total. It follows with messages for the octane number and
        /// for the presence and acceptability of the prerequisite calculations.
        /// </summary>
        private static ReportSubSection CompositionIndividual(CombineData data, List<PeakWrapper> allPeaks, CombineSettings settings)
        {
            // создаем таблицу
            ReportSubSection subSection = new ReportSubSection()
            {
                Id = "CompositionIndividual",
                Name = Resources.CommonCompositionIndividual,
                Style = TableStyle.Table,
                Table = new ReportTable()
            };


            subSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            subSection.AddKeyAndSimpleHeader("Mass", CombineHelper.GetConcHeader(ConcType.Mass, ConcUnit.Percent));

            string concRound = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            // перебераем все компоненты хроматограммы


            double octaneNumberAll = 0d;
            // Both totals skip NaN concentrations, so one NaN concentration does not make the whole
            // total NaN.
            double concAll = 0d;
            double concUnsaturated = 0.0d;


            // выбираем только компоненты которые находятся на нужной хроматограмме
            foreach (var peak in allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id))
            {
                // May be NaN. The row is still added with that value, but each total below skips
                // it.
                double currConc = peak.Conc2.Value;
                double currOctaneNumber = peak.OctaneNumberMotor(Id);
                if (double.IsNaN(currOctaneNumber))
                {
                    // A peak without reference octane data adds nothing to the octane sum, yet its
                    // concentration still counts toward the totals.
                    currOctaneNumber = 0;
                }
                // Mass-weighted octane number: 60 % at 95 plus 40 % at 85 gives 57 + 34 = 91.
                if (!double.IsNaN(currConc)) octaneNumberAll += currConc * currOctaneNumber * 0.01;
                
                //заполняем таблицу
                subSection.Table.Add(new Cells(new Cell(peak.Name), new Cell(currConc, concRound)));
                
                //Суммарная концентрация всех компонентов (Примечание 2).
                if (!double.IsNaN(peak.Conc2.Value)) concAll += peak.Conc2.Value;

                //массовая доля непредельных компонентов C5+ (Примечание 7).
                if (!double.IsNaN(peak.Conc2.Value) && IsUnsaturatedComponent(peak.Formula(Id))) concUnsaturated += peak.Conc2.Value;
            }


            // The total always uses "F2", while the other cells use the configured rounding
            // format.
            subSection.Table.Add(new Cells(new Cell(Resources.Gost52087SumAll, CellStyle.Bold), new Cell(concAll, CellStyle.Bold, "F2")));
            subSection.Table.Add(new Cells(new Cell(Resources.CommonUnsaturated, CellStyle.Bold), new Cell(concUnsaturated, CellStyle.Bold, concRound)));

            string octaneNumberString = "";

            // Outside 89–98 the value is flagged as an error and shown without an uncertainty.
            // Otherwise u is 0.0068 times the value, so 92 gives 0.6256, and DeltaValueRounded
            // formats the value together with u.
            if ((octaneNumberAll < 89) || (octaneNumberAll > 98))
            {
                subSection.Messages.AddCellError(Resources.Gost52087OctaneNumberOutOfRange);
                octaneNumberString = octaneNumberAll.Round("F2");
            }
            else
            {
                double u = 0.0068 * octaneNumberAll;
                DeltaValueRounded deltaValue = new DeltaValueRounded(octaneNumberAll, u, 0);
                octaneNumberString = deltaValue.ValueString + " ± " + deltaValue.DeltaString;
            }
            

            subSection.Messages.AddCell(string.Format(Resources.Gost52087OctaneNumber, octaneNumberString));

            // Adds a notice when none of these four calculation ids is configured in the settings.
            if (settings.Calculations.Where(c => c.Id == "Gost10679_2019" || c.Id == "Gost33012_2014b" || c.Id == "Gost54484_2011" || c.Id == "En27941").ToArray().Length < 1)
            {
                subSection.Messages.AddCell(Resources.Gost52087NoRequiredCalc);
            }

            // Collects results stored under the prerequisite calculation keys. If none are
            // present, no acceptability check is made.
            var notAccaptCalc = data.Results.Where(r => r.Key == "Gost10679_2019" || r.Key == "Gost33012_2014b" || r.Key == "Gost54484_2011" 
            || r.Key == "En27941" || r.Key == "En27941Iso" || r.Key == "En27941Gost" || r.Key == "En27941DinEn" || r.Key == "En27941Dstu").ToArray();

            if (notAccaptCalc.Length != 0)
            {
                // Each matching result value is read as a bool, and false marks that calculation
                // as unacceptable.
                var wrongKeys = notAccaptCalc.Where(r => !((bool)r.Value)).ToArray();

                // The display name is the key's prefix before its first '_' plus "Name":
                // "Gost10679_2019" becomes "Gost10679Name", and "En27941Iso" becomes
                // "En27941IsoName".
                var calcNames = wrongKeys.Select(r=> Resources.ResourceManager.GetString(r.Key.Split('_')[0] + "Name"));
                var accaptlessCalc = string.Join(", ", calcNames);

                if (wrongKeys.Length > 0)
                {
                    subSection.Messages.AddCellError(string.Format(Resources.Gost52087NoRequiredCalcUnacceptable, accaptlessCalc));
                }
            }
            //субсекция заполнена
            return subSection;
        }

        /// <summary>
        /// Runs in two passes: it first assigns each peak on the current chromatogram to one of
        /// four groups by reference synonym, in priority order, then sums the non-NaN
        /// concentrations per group.
        /// </summary>
        private static ReportSubSection CompositionGroup(CombineData data, List<PeakWrapper> allPeaks, CombineSettings settings)
        {
            // создаем таблицу
            ReportSubSection subSection = new ReportSubSection()
            {
                Id = "CompositionGroup",
                Name = Resources.DistillationCompositionGroup,
                Style = TableStyle.Table,
                Table = new ReportTable()
            };


            subSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            subSection.AddKeyAndSimpleHeader("Mass", CombineHelper.GetConcHeader(ConcType.Mass, ConcUnit.Percent));

            string concRound = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            // перебераем все компоненты хроматограммы
            foreach (var peak in allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id))
            {
                //К группе "C1- C2" (группа 1) относятся
                //следующие компоненты разделения: метан, этан, этилен.
                if (CombineBase.IsRefSynonim(data, Id, peak.Name, "метан") ||
                    CombineBase.IsRefSynonim(data, Id, peak.Name, "этан") ||
                    CombineBase.IsRefSynonim(data, Id, peak.Name, "этилен"))
                {
                    // The leading digit makes OrderBy list the groups as 1, 2, 3, 4. Substring(1)
                    // strips it again for display.
                    peak.Group = "1" + Resources.Gost52087GroupMethaneEthane;
                }
                else if (
                    //К группе "C3" (группа 2) относятся следующие компоненты разделения: пропан, пропилен.
                    CombineBase.IsRefSynonim(data, Id, peak.Name, "пропан") ||
                        CombineBase.IsRefSynonim(data, Id, peak.Name, "пропилен"))
                {
                    peak.Group = "2" + Resources.Gost52087GroupPropanePropylen;
                }
                else if (
                    //К группе "C4" (группа 3) относятся следующие компоненты
                    CombineBase.IsRefSynonim(data, Id, peak.Name, "н-бутан") ||
                        CombineBase.IsRefSynonim(data, Id, peak.Name, "1-бутен") ||
                        CombineBase.IsRefSynonim(data, Id, peak.Name, "транс-2-бутен") ||
                        CombineBase.IsRefSynonim(data, Id, peak.Name, "цис-2-бутен") ||
                        CombineBase.IsRefSynonim(data, Id, peak.Name, "и-бутан") ||
                        CombineBase.IsRefSynonim(data, Id, peak.Name, "и-бутен"))
                {
                    peak.Group = "3" + Resources.Gost52087GroupButaneButene;
                }
                else
                {
                    //К группе "Другие" (группа 4) относятся все остальные компоненты.
                    peak.Group = "4" + Resources.Gost52087GroupOther;
                }
            }

            //для каждой группы
            foreach (var group in allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id).GroupBy(p => p.Group).OrderBy(g => g.Key))
            {

                // Re-filters allPeaks for the same chromatogram and group, so it covers the same
                // members as the grouping but without NaN concentrations. Only groups that contain
                // at least one peak produce a row.
                double currConc = allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id && p.Group == group.Key && !double.IsNaN(p.Conc2.Value)).ToArray().Sum(p => p.Conc2.Value);

                //заполняем таблицу
                subSection.Table.Add(new Cells(new Cell(group.Key.Substring(1)), new Cell(currConc, concRound)));
            }

            return subSection;
        }

        /// <summary>
        /// True only for pure hydrocarbons with fewer hydrogens than the saturated alkane count 2c
        /// + 2.
        /// </summary>
        private static bool IsUnsaturatedComponent(string formula)
        {
            if (formula == null || formula == "") return false;
            // Обработка формулы компонента и определение, является ли он непредельным компонетом
            Dictionary<string, int> atoms = FormulaParser.Parse(formula, PeriodicTable.Instance);

            // Any element other than C or H, compared case-insensitively, makes the component not
            // count.
            if (atoms.Keys.Any(k => !k.Equals("H", StringComparison.InvariantCultureIgnoreCase) && !k.Equals("C", StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }
            if (atoms.TryGetValue("H", out int h) == false)
            {
                return false;
            }
            if (atoms.TryGetValue("C", out int c) == false)
            {
                return false;
            }

            // C5H10 gives 10 < 12, so it is unsaturated. C5H12 gives 12 < 12, so it is not. C6H6
            // gives 6 < 14, so it counts.
            return h < 2 * c + 2;
        }
    }
}
