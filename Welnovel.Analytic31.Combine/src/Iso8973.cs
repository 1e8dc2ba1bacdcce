/*
 * Builds the ISO 8973 report section for the selected chromatogram. DefaultSettings supplies the
 * stored parameters. GetReportSection collects peaks, attaches reference data (molar mass,
 * absolute densities, pressures by temperature), normalizes them and derives molar, mass and
 * volume concentrations. It then adds the reference check, the settings table, the concentration
 * table and the vapor-pressure table. The static fields _allPeaks, _document and _calcName are set
 * by GetReportSection and read by the two private builders, so those builders only work after it
 * has run. Because the state is static, only one report can be built at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Iso8973
    {
        /// <summary>
        /// Primary id, used for the section id, the reference lookup and the published peak result;
        /// the ids below are the other ids DefaultSettings lists in Ids.
        /// </summary>
        public const string Id = "Iso8973";
        public const string Iso8973Gost = "Iso8973Gost";
        public const string Iso8973BsEn = "Iso8973BsEn";
        public const string Iso8973DinEn = "Iso8973DinEn";
        public const string Iso8973StRk = "Iso8973StRk";
        public const string Iso8973Dstu = "Iso8973Dstu";

        /// <summary>
        /// Settings key for atmospheric pressure; CalcSaturatedVaporPressure falls back to 101.325
        /// when it is absent.
        /// </summary>
        private const string En589AtmPressure = "En589AtmPressure";

        /// <summary>
        /// Peaks from every chromatogram in the package; each builder filters them by the current
        /// chromatogram id before use.
        /// </summary>
        private static List<PeakWrapper> _allPeaks;
        private static string _document;
        private static string _calcName;

        /// <summary>
        /// Returns version 3 defaults, active and enabled, with molar percent concentrations and
        /// locked F3 rounding.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            var calcs = new CalculationSettings()
            {
                Id = Iso8973.Id, Ids = new[] { Iso8973.Id, Iso8973.Iso8973Gost, Iso8973.Iso8973BsEn, Iso8973.Iso8973DinEn, Iso8973.Iso8973StRk, Iso8973.Iso8973Dstu },
                Version = 3, IsActive = true, IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>()
                {
                    new Parameter(){Name = "CommonReference", IsLock = true, Action = ActionId.Reference, 
                        Value = Resources.CommonEmbedded},
                    new Parameter(){Name = "CommonConcType", Value = ConcType.Molar},
                    new Parameter(){Name = "CommonConcUnit", Value = ConcUnit.Percent},
                    new Parameter(){Name = "CommonRounding", Value = "F3", Action = ActionId.Rounding, IsLock = true},
                    new Parameter(){Name = "CommonNewPdfPage", Value = true},
                }
            };
            return calcs;
        }

        /// <summary>
        /// Sub-sections are added in a fixed order: reference check, settings, concentrations, then
        /// vapor pressure. Errors are appended after them, and the peaks are published under
        /// Iso8973.Id at the end.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;
            _document = CombineHelper.GetName(_calcName);
            var section = new ReportSection()
            {
                Id = Iso8973.Id,
                Name = _document,
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };
            // if no chromatogram then return
            if (data.Package.Chromatogram.Number == 0)
            {
                // Returns before any peak work, so _allPeaks keeps whatever the previous call left
                // in it.
                return section.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            //подготовка данных
            var charas = new[] {"MolarMass", "Temperatures2AbsoluteDensities", "Temperatures2Pressures"};

            // The characteristics requested below are later read from each peak's Extras under
            // keys prefixed with the id, for example "Iso8973Temperatures2Pressures37.8".
            _allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.NotFit);
            CombineHelper.GetReferenceData(data, settings.Calculations, Iso8973.Id, _calcName, charas, _allPeaks, true);
            _allPeaks = CombineHelper.GetAllNormalizedPeaks(_allPeaks);
            _allPeaks = CombineHelper.GetMolarMassVolumeConc(_allPeaks, settings.Calculations, Iso8973.Id, _calcName, "20");

            section.AddSubSection(CombineHelper.CheckRefComponents(settings, Iso8973.Id, _calcName, _allPeaks));

            section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, null));

            section.AddSubSection(CalcAllConcentrations(data, settings));

            section.AddSubSection(CalcSaturatedVaporPressure(data, settings));

            CombineHelper.AddErrors2ReportSection(data, _calcName, section, true);

            CombineBase.OutputTestData(data, settings.IsTestMode, _allPeaks, Iso8973.Id);

            data.AddAllPeaksResult(Iso8973.Id, _allPeaks);
            return section;
        }

        /// <summary>
        /// Lists only peaks whose ConcMolar2 is positive; other peaks are left out of both the rows
        /// and the sums. If the mass value is zero or below while the molar value is positive, the
        /// row shows NaN for mass, but the raw mass value is still added to the sum.
        /// </summary>
        private static ReportSubSection CalcAllConcentrations(CombineData data, CombineSettings settings)
        {
            var section = new ReportSubSection()
            {
                Id = "InConc",
                Name = Resources.En589NormalizedCompound,
                Style = TableStyle.Classical,
                SimpleHeaders = new List<string>()
                        {
                            Resources.CommonComponent,
                            CombineHelper.GetConcHeader(ConcType.Molar, ConcUnit.Percent),
                            CombineHelper.GetConcHeader(ConcType.Mass, ConcUnit.Percent),
                        },
                Table = new ReportTable(),
            };

            var roundFormat = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            // Evaluates to 1 when CommonConcUnit is Percent and to 100 for any other unit.
            var multiplier = CombineBase.GetValue<ConcUnit>(settings.Calculations, _calcName, "CommonConcUnit", ConcUnit.Percent) ==
                ConcUnit.Percent ? 1 : 100;

            _allPeaks = CombineHelper.GetMolarMassVolumeConc(_allPeaks, settings.Calculations,
                Iso8973.Id, _calcName, "20");
            var sumConcMass = 0.0;
            var sumConcMol = 0.0;
            var sumConcMass2 = 0.0;
            var sumConcMol2 = 0.0;
            foreach (var p in _allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id).ToList())
            {
                // Peaks that IsDien reports true for also feed the separate unsaturated sums.
                var isDien = p.IsDien(Iso8973.Id);
                var v = p.ConcMolar2.Value > 0 ? p.ConcMolar2.Value : double.NaN;
                var v2 = p.ConcMass2.Value > 0 ? p.ConcMass2.Value : double.NaN;
                if (!double.IsNaN(v))
                {
                    sumConcMass += p.ConcMass2.Value;
                    sumConcMol += p.ConcMolar2.Value;
                    if (isDien)
                    {
                        sumConcMass2 += p.ConcMass2.Value;
                        sumConcMol2 += p.ConcMolar2.Value;
                    }
                    section.Table.Add(new Cells(
                        new Cell(p.Name, "R"),
                        new Cell(v * multiplier, roundFormat),
                        new Cell(v2 * multiplier, roundFormat)));
                }

            }
            section.Table.Add(new Cells(
                new Cell(Resources.CommonSum, CellStyle.Bold, "R"),
                new Cell(sumConcMol * multiplier, CellStyle.Bold, roundFormat),
                new Cell(sumConcMass * multiplier, CellStyle.Bold, roundFormat)));
            section.Table.Add(new Cells(
                new Cell(Resources.CommonUnsaturated, CellStyle.Bold, "R"),
                new Cell(sumConcMol2 * multiplier, CellStyle.Bold, roundFormat),
                new Cell(sumConcMass2 * multiplier, CellStyle.Bold, roundFormat)));
            section.Messages.AddCell(Resources.En589VolumeConcNote, "R");
            // The unsaturated molar sum is tested in percent, after the display multiplier,
            // against a limit of 0.5.
            if (sumConcMol2 * multiplier > 0.5)
            {
                section.Messages.AddCellError(Resources.En589ErrorMolDien);
            }

            return section;
        }

        /// <summary>
        /// For 37.8, 40, 50 and 70 degrees, absolute pressure is the sum of molar fraction times
        /// each component's reference pressure, and overpressure subtracts atmospheric pressure.
        /// Example in Percent: molar 60 and 40 with pressures 1000 and 500 give 0.6*1000 + 0.4*500
        /// = 800, and overpressure 800 - 101.325 is shown as 699.
        /// </summary>
        private static ReportSubSection CalcSaturatedVaporPressure(CombineData data, CombineSettings settings)
        {
            var section = new ReportSubSection()
            {
                Id = "Pres",
                Name = Resources.En589SaturatedVaporPressure,
                Style = TableStyle.Classical,
                SimpleHeaders = new List<string>()
                        {
                            Resources.CommonTemperature,
                            Resources.En589AbsPressure,
                            Resources.En589OverPressure,
                        },
                Table = new ReportTable(),
            };

            var atmPressure = CombineBase.GetValue<double>(settings.Calculations,
                _calcName, Iso8973.En589AtmPressure, 101.325);

            // Turns the percent concentrations into fractions (0.01); for any other unit the
            // factor is 1.
            var volume = CombineBase.GetValue<ConcUnit>(settings.Calculations, _calcName, "CommonConcUnit", ConcUnit.Percent) ==
                ConcUnit.Percent ? 0.01 : 1.0;

            var peaks = _allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id).ToList();
            var density15 = 0.0;
            foreach (var t in new[] { 37.8, 40.0, 50.0, 70.0 })
            {
                var s = "Iso8973Temperatures2Pressures" + t;
                var s0 = "Iso8973Temperatures2AbsoluteDensities15";
                var absPressure = 0.0;
                var density = 0.0;
                foreach (var p in peaks)
                {
                    // A missing pressure or density entry reads as 0, so that peak adds nothing to
                    // the pressure.
                    var p0 = p.Extras.GetExtraValue<double>(s, 0.0);
                    var p15 = p.Extras.GetExtraValue<double>(s0, 0.0);
                    absPressure += p.ConcMolar2.Value*volume*p0;
                    // The density sum adds mass fraction divided by density, which is a specific
                    // volume, and its reciprocal is the mixture density. Example: 0.5/500 +
                    // 0.5/600 = 0.0018333, giving 545.5.
                    if (p15 > 0)
                    {
                        density += p.ConcMass2.Value*volume/p15;
                    }
                }
                var overPressure = absPressure - atmPressure;
                section.Table.Add(new Cells(
                    new Cell(t, "R"),
                    new Cell(absPressure, "F0"),
                    new Cell(overPressure, "F0")));
                // The 15-degree key does not depend on t, so density is the same on every pass and
                // density15 is set only once. If no peak has a positive density, 1.0/0 yields
                // positive infinity, and that value is reported.
                if (!(density15 > 0))
                {
                    density15 = 1.0/density;
                }
            }
            section.Messages.AddCell(
                string.Format("{0}: {1:F1}", Resources.Iso8973Density, density15), "R");

            return section;
        }
    }
}
