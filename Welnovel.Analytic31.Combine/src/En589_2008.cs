/*
 * Builds one report section from the selected chromatogram's sample peaks. GetReportSection
 * gathers the peaks, attaches reference data, normalizes them and derives volume and mass
 * concentrations at 20 degrees. It then adds subsections in a fixed order: the reference check,
 * the settings, a normalized composition table with a diene total, concentration-weighted octane
 * numbers, and a vapor pressure table that assigns a grade from the 40-degree row. The private
 * calculation methods read the static fields that GetReportSection sets, so they only give
 * meaningful results when called from it, after those fields are filled.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Analytic31.Combine.Base;
    using CalculationSettings = Welnovel.Analytic31.Combine.Base.CalculationSettings;
    using Welnovel.Analytic31.Combine.Properties;
    using Welnovel.Chromatogram.Model;
    using Welnovel.ReportHelper;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class En589_2008
    {
        /// <summary>
        /// Display name from CombineHelper.GetName; it is the section title and is inserted into
        /// the final grade message.
        /// </summary>
        private static string _document;

        /// <summary>
        /// Section id and key for reference lookups, diene checks and test output; the peak extras
        /// keys read below start with the same text.
        /// </summary>
        public const string Id = "En589_2008";
        public const string En589Gost = "En589Gost";
        public const string En589Stb = "En589Stb";
        public const string En589Dstu = "En589Dstu";

        private const string OctaneNumberMolar = "OctaneNumberMolar";
        private const string OctaneNumberMass = "OctaneNumberMass";
        private const string OctaneNumberVolume = "OctaneNumberVolume";
        /// <summary>
        /// Name of the atmospheric pressure parameter (default 101.325), which is subtracted from
        /// every summed vapor pressure.
        /// </summary>
        private const string En589AtmPressure = "En589AtmPressure";
        /// <summary>
        /// Name of the flag that shows the diene total row; the diene limit message does not depend
        /// on it.
        /// </summary>
        private const string En589OutputDiens = "En589OutputDiens";
        /// <summary>
        /// Working peak list, reassigned at each preparation step and filtered by chromatogram id
        /// in each calculation method.
        /// </summary>
        private static List<PeakWrapper> _allPeaks;
        /// <summary>
        /// Calculation name used as the key for every settings lookup and for storing the results.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Returns a new settings object on each call: a locked embedded reference, molar percent,
        /// locked F3 rounding, a locked measurement temperature chosen from 0, 15 or 20 (default
        /// 20), atmospheric pressure, the diene row flag and a new-PDF-page flag.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = "En589_2008",
                Ids = new[]{
                    Id,
                    En589Gost,
                    En589Stb,
                    En589Dstu},
                Version = 3,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter {Name = "CommonReference", IsLock = true, Action = ActionId.UseReference, Value = Resources.CommonEmbedded},
                    new Parameter {Name = "CommonConcType", Value = ConcType.Molar},
                    new Parameter {Name = "CommonConcUnit", Value = ConcUnit.Percent},
                    new Parameter {Name= "CommonRounding", Value = "F3", Action = ActionId.FormattingRound, IsLock = true},
                    new Parameter
                    {
                        Name = "CommonMeasurementTemperature",
                        Value = "20",
                        Values = new List<string> {"0", "15", "20"},
                        IsLock = true,
                        Action = ActionId.UseTemperatureFractions2xProcessor
                    },
                    new Parameter {Name = En589AtmPressure, Value = 101.325d},
                    new Parameter {Name = En589OutputDiens, Value = true},
                    new Parameter {Name = "CommonNewPdfPage", Value = true}
                }
            };
        }

        /// <summary>
        /// Fills the static fields, prepares the peaks, then appends the subsections in report
        /// order and stores the final peaks in data under the calculation name.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Both fields must be set before any other step, because the helpers below and the
            // calculation methods read them.
            _calcName = calcName;
            _document = CombineHelper.GetName(_calcName);
            var result = new ReportSection
            {
                Id = Id,
                Name = _document,
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };
            // With chromatogram number 0, only a message section is returned; _allPeaks keeps its
            // previous contents and no results are stored.
            if (data.Package.Chromatogram.Number == 0)
            {
                return result.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }
            // Reference fields copied onto the peaks; the pressure and extras tables feed
            // CalcOctaneNumber and CalcSaturatedVaporPressure.
            var fields = new string[]{
                "MolarMass", "Extras", "Temperatures2Pressures", "Temperatures2CompressFactors" };
            _allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.Sample);
            // Reference data must be attached before normalization and before the concentration
            // conversion that needs molar masses.
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, fields, _allPeaks, true);
            _allPeaks = CombineHelper.GetAllNormalizedPeaks(_allPeaks);
            // Volume and mass concentrations are derived at the fixed temperature "20", not at the
            // chosen measurement temperature.
            _allPeaks = CombineHelper.GetMolarMassVolumeConc(_allPeaks, settings.Calculations, Id, _calcName, "20");
            result.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, _allPeaks));
            var inputData = new List<string> { Resources.Gost34858InputData, Resources.MenuChromatograms };
            var condition = CombineHelper.GetCalculationSettingsForReport(settings, _calcName);
            // Adds an input-data row to the settings table before it joins the report.
            condition.Table.Add(new Cells(inputData.ToArray()));
            result.AddSubSection(condition);
            result.AddSubSection(CalcAllConcentrations(data, settings));
            result.AddSubSection(CalcOctaneNumber(data, settings));
            result.AddSubSection(CalcSaturatedVaporPressure(data, settings));
            CombineHelper.AddErrors2ReportSection(data, _calcName, result, true);

            // Writes the prepared peaks out when settings.IsTestMode is on.
            CombineBase.OutputTestData(data, settings.IsTestMode, _allPeaks, Id);

            // The stored list is the one reassigned inside CalcAllConcentrations, not the one
            // prepared above.
            data.AddAllPeaksResult(_calcName, _allPeaks);
            return result;
        }

        /// <summary>
        /// Lists every peak of the current chromatogram with molar, volume and mass concentrations,
        /// followed by a total row and an optional diene total row.
        /// </summary>
        private static ReportSubSection CalcAllConcentrations(CombineData data, CombineSettings settings)
        {
            var concUnit = CombineBase.GetValue(settings.Calculations, _calcName, "CommonConcUnit", ConcUnit.Percent);
            var subSection = new ReportSubSection
            {
                Id = "IndComp",
                Name = Resources.En589NormalizedCompound,
                Style = TableStyle.ColorLine,
                SimpleHeaders = new List<string>
                {
                    Resources.CommonComponent,
                    CombineHelper.GetConcHeader(ConcType.Molar, concUnit),
                    CombineHelper.GetConcHeader(ConcType.Volume, concUnit) + "*",
                    CombineHelper.GetConcHeader(ConcType.Mass, concUnit)
                }
            };
            var numberFormat = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
            // Display factor: 1 when the unit's enum value is 0, otherwise 100. A stored 0.25
            // becomes 25 under the factor 100.
            var multi = (int)concUnit == 0 ? 1 : 100;
            // Repeats the conversion at "20" and replaces _allPeaks, so later methods and the
            // stored results use this list.
            _allPeaks = CombineHelper.GetMolarMassVolumeConc(_allPeaks, settings.Calculations, Id, _calcName, "20");
            var table = new ReportTable();
            double sumConcMass = 0;
            double sumConcMolar = 0;
            double sumConcVolume = 0;
            double dienMass = 0, dienMolar = 0, dienVolume = 0;
            foreach (var item in _allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id).ToList())
            {
                // Non-positive values are shown as NaN. A peak whose molar value is not positive
                // is left out of the rows and all totals.
                var molar = item.ConcMolar2.Value > 0 ? item.ConcMolar2.Value : double.NaN;
                var mass = item.ConcMass2.Value > 0 ? item.ConcMass2.Value : double.NaN;
                var volume = item.ConcVolume2.Value > 0 ? item.ConcVolume2.Value : double.NaN;
                if (double.IsNaN(molar)) continue;
                // Totals add the raw values. A peak with positive molar but negative mass is shown
                // as NaN yet still lowers the mass total.
                sumConcMass += item.ConcMass2.Value;
                sumConcMolar += item.ConcMolar2.Value;
                sumConcVolume += item.ConcVolume2.Value;
                // Diene membership is decided per peak using this calculation's Id.
                if (item.IsDien(Id))
                {
                    dienMass += item.ConcMass2.Value;
                    dienMolar += item.ConcMolar2.Value;
                    dienVolume += item.ConcVolume2.Value;
                }
                table.Add(new Cells
                {
                    new Cell(item.Name, "R"),
                    new Cell(molar*multi, numberFormat),
                    new Cell(volume*multi, numberFormat),
                    new Cell(mass*multi, numberFormat)
                });
            }
            table.Add(new Cells
            {
                new Cell(Resources.CommonSum, CellStyle.DefaultItalic, "R"),
                new Cell(sumConcMolar*multi, CellStyle.DefaultItalic, numberFormat),
                new Cell(sumConcVolume*multi, CellStyle.DefaultItalic, numberFormat),
                new Cell(sumConcMass*multi, CellStyle.DefaultItalic, numberFormat)
            });
            // The diene row is optional, but dienMolar is accumulated either way for the limit
            // check below.
            if (CombineBase.GetValue(settings.Calculations, _calcName, En589OutputDiens, true))
            {
                table.Add(new Cells
                {
                    new Cell(Resources.En589DienSum, CellStyle.DefaultItalic, "R"),
                    new Cell(dienMolar*multi, CellStyle.DefaultItalic, numberFormat),
                    new Cell(dienVolume*multi, CellStyle.DefaultItalic, numberFormat),
                    new Cell(dienMass*multi, CellStyle.DefaultItalic, numberFormat)
                });
            }
            subSection.Table = table;
            subSection.Messages.AddCell(Resources.En589VolumeConcNote, "R");
            // The diene limit is checked in percent, after the display factor multi is applied.
            if (dienMolar * multi > 0.5)
            {
                // Example: a diene molar total of 0.006 times the factor 100 gives 0.6, which
                // exceeds 0.5 and adds the error. With the factor 1, the raw total is compared.
                subSection.Messages.AddCellError(Resources.En589ErrorMolDien);
            }
            return subSection;
        }

        /// <summary>
        /// Octane numbers are sums over peaks of concentration times the per-peak octane value, one
        /// each for molar, mass and volume basis.
        /// </summary>
        private static ReportSubSection CalcOctaneNumber(CombineData data, CombineSettings settings)
        {
            var subSection = new ReportSubSection
            {
                Id = "Oct",
                Name = Resources.En589OctaneNumber,
                Style = TableStyle.Default
            };

            // Inverse scale to the table: 0.01 when the unit's enum value is 0, otherwise 1.
            var multi = (int)CombineBase.GetValue(settings.Calculations, _calcName, "CommonConcUnit", ConcUnit.Percent) == 0 ? 0.01 : 1;
            var table = new ReportTable();
            var chromPeaks = _allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id).ToList();
            double octNumberMolar = 0, octNumberMass = 0, octNumberVolume = 0;
            foreach (var chromPeak in chromPeaks)
            {
                // Extras are stored as strings. A missing extra parses as 0, so that peak adds
                // nothing.
                var valueMolar =
                    chromPeak.Extras.GetExtraValue<string>("En589_2008OctaneNumberMolar", "0").ToDouble();
                var valueMass =
                    chromPeak.Extras.GetExtraValue<string>("En589_2008OctaneNumberMass", "0").ToDouble();
                var valueVolume =
                    chromPeak.Extras.GetExtraValue<string>("En589_2008OctaneNumberVolume", "0").ToDouble();

                // Non-positive concentrations are not skipped here. Example with factor 1: 0.6 ×
                // 95 + 0.4 × 100 = 97.0.
                octNumberMolar += chromPeak.ConcMolar2.Value*valueMolar*multi;
                octNumberMass += chromPeak.ConcMass2.Value*valueMass*multi;
                octNumberVolume += chromPeak.ConcVolume2.Value*valueVolume*multi;
            }
            table.Add(new Cells
            {
                new Cell(Resources.En589OctaneNumberMolar, "R"),
                new Cell(octNumberMolar, "F1")
            });
            table.Add(new Cells
            {
                new Cell(Resources.En589OctaneNumberMass, "R"),
                new Cell(octNumberMass, "F1")
            });
            table.Add(new Cells
            {
                new Cell(Resources.En589OctaneNumberVolume, "R"),
                new Cell(octNumberVolume, "F1")
            });
            // The normative value is fixed text, not a computed cell.
            table.Add(new Cells
            {
                new Cell(Resources.En589OctaneNumberNormative, "R"),
                new Cell("89.0", "R")
            });
            subSection.Table = table;
            subSection.Messages.AddCell(Resources.En589VolumeConcNote, "R");
            return subSection;
        }

        /// <summary>
        /// For each temperature, sums molar concentration times the per-peak vapor pressure,
        /// subtracts atmospheric pressure and checks the result against limits. The 40-degree row
        /// sets the grade.
        /// </summary>
        private static ReportSubSection CalcSaturatedVaporPressure(CombineData data, CombineSettings settings)
        {
            var subSection = new ReportSubSection
            {
                Id = "Pres",
                Name = Resources.En589SaturatedVaporPressure,
                Style = TableStyle.ColorLine,
                SimpleHeaders = new List<string>
                {
                    Resources.En589Sort,
                    Resources.En589Temp,
                    Resources.En589AbsPressure,
                    Resources.En589OverPressure,
                    Resources.En589PressOverNormMin,
                    Resources.En589PressOverNormMax,
                    Resources.CommonAcceptability
                }
            };
            var pa = CombineBase.GetValue(settings.Calculations, _calcName, En589AtmPressure, 101.325);
            var multi = (int)CombineBase.GetValue(settings.Calculations, _calcName, "CommonConcUnit", ConcUnit.Percent) == 0 ? 0.01 : 1;
            var table = new ReportTable();
            var chromPeaks = _allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id).ToList();
            // valueMin starts at 150 and normMax at NaN. Rows before 40 use these; only the
            // 40-degree row changes them.
            double overPressure = 0, valueMin = 150, normMax = double.NaN;
            // Labels for the six rows, parallel to temps. Index 5 (40 degrees) starts as "-" and
            // may be replaced by a grade.
            var sorts = new []{"A", "B", "C", "D", "E", "-" };
            var temps = new [] {-10, -5, 0, 10, 20, 40};
            var acceptability = "";

            for (var i = 0; i < temps.Length; i++)
            {
                var name = "En589_2008Temperatures2Pressures" + temps[i];
                double sumPressures = 0;
                foreach (var chromPeak in chromPeaks)
                {
                    // A peak without the pressure extra gives NaN, which makes the whole sum NaN.
                    // Comparisons then fail, so the row is unacceptable.
                    var pressure = chromPeak.Extras.GetExtraValue<double>(name, double.NaN);
                    sumPressures += chromPeak.ConcMolar2.Value*multi*pressure;
                }
                // This difference fills the over-pressure column; the sum itself fills the
                // absolute column.
                var absPressure = sumPressures - pa;
                acceptability = CombineHelper.GetAcceptability(absPressure >= valueMin);
                if (temps[i] == 40)
                {
                    // Rounding is used only to pick the grade; acceptability below still compares
                    // the unrounded difference. Example: 812.4 rounds to 812, giving "B" with a
                    // minimum of 800, and is acceptable because 812.4 lies within 800 to 1550.
                    overPressure = System.Math.Round(absPressure, 0);
                    normMax = 1550;
                    if (overPressure >= 950)
                    {
                        sorts[i] = "A";
                        valueMin = 950;
                    }
                    if (overPressure >= 800 && overPressure < 950)
                    {
                        sorts[i] = "B";
                        valueMin = 800;
                    }
                    if (overPressure >= 700 && overPressure < 800)
                    {
                        sorts[i] = "C";
                        valueMin = 700;
                    }
                    if (overPressure >= 500 && overPressure < 700)
                    {
                        sorts[i] = "D";
                        valueMin = 500;
                    }
                    // Below 275 no branch matches, so the label stays "-" and valueMin stays 150.
                    // At or above 950 the grade is "A", but anything over 1550 is still
                    // unacceptable.
                    if (overPressure >= 275 && overPressure < 500)
                    {
                        sorts[i] = "E";
                        valueMin = 275;
                    }
                    acceptability = CombineHelper.GetAcceptability(absPressure >= valueMin && absPressure <= normMax);
                }

                table.Add(new Cells
                {
                    new Cell(sorts[i], "R"),
                    new Cell(temps[i], "R"),
                    new Cell(sumPressures, "F0"),
                    new Cell(absPressure, "F0"),
                    new Cell(valueMin, "F0"),
                    new Cell(normMax, "F0"),
                    new Cell(acceptability, "R")
                });
                // The grade is cleared after the row is written, so the table still shows it while
                // the final message gets "-".
                if (acceptability.Contains(Resources.CommonUnacceptable))
                {
                    sorts[i] = "-";
                }
            }

            subSection.Table = table;
            // sorts.Last() is the 40-degree entry, which gives the grade reported for the whole
            // sample.
            subSection.Messages.AddCell(string.Format(Resources.En589FuelId, _document, sorts.Last()), "R");
            return subSection;
        }
    }
}
