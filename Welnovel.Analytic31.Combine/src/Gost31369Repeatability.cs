/*
 * Builds one report section that checks a gas mixture against an octane-number normative.
 * GetReportSection loads reference data into the peaks and takes peaks from a chosen earlier
 * calculation, or from the package's own chromatograms if that yields none. It then checks which
 * peaks lack molar mass, compress factor or octane number, recalculates the concentrations, and
 * derives the motor octane number, the non-flammable sum and the oxygen fraction. The peak list
 * and the calculation name live in static fields that GetReportSection sets first. The private
 * helpers read them afterwards, and CalcAllConcentrations may replace the list before
 * CalcOctaneNumber reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FirebirdSql.Data.Common;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations {

public class Gost31369Repeatability {
    public double Min { get; set; }
    public double Max { get; set; }
    public double Rk { get; set; }
    public double Rb { get; set; }
    public double Uk { get; set; }
    public double Ub { get; set; }
}

/// <summary>
/// Every method is static, so each report build reuses the same two static fields below.
/// </summary>
public class Gost27577_2000 {
    public const string Id = "Gost27577_2000";
    public const int Version = 1;

    private const string OctaneNumberMotor = "RefOctaneNumberMotor";
    private const string Gost27577OctaneNumberFormat = "Gost27577OctaneNumberFormat";
    private const string MeteringTemperatureKey = "Gost31369MeasurementTemperature";

    private const string Flammability = "Flammability";

    /// <summary>
    /// These are set at the start of GetReportSection and read by the private helpers, which
    /// therefore only work after that call has set them.
    /// </summary>
    private static List<PeakWrapper> _allPeaks;
    private static string _calcName;

    /// <summary>
    /// Returns a fresh settings object on each call. Most parameters are locked, and the input
    /// source defaults to another calculation rather than to chromatograms.
    /// </summary>
    public static CalculationSettings DefaultSettings() {
        return new CalculationSettings {
            Id = Id,
            Version = 6,
            IsActive = true,
            IsEnabled = true,
            Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter> {
                new Parameter { Name = "CommonReference", IsLock = true, Action = ActionId.SelectComponentReference, Value = Resources.CommonEmbedded },
                new Parameter { Name = "CommonInputDataFromCalc", Value = Resources.Gost31371_7_2020,
                    Values = new List<string> { Resources.MenuChromatograms, Resources.Iso6974_2000, Resources.Gost31371_7_2020, Resources.Gost57975_1_2017, Resources.Mi131_2014_18560, Resources.Mvi263_12, Resources.RRaldeza59_2010},
                    Action = ActionId.ListBox, IsLock = true
                },
                new Parameter { Name = "CommonConcType", Value = ConcType.Molar },
                new Parameter { Name = "CommonConcUnit", Value = ConcUnit.Percent },
                new Parameter { Name = MeteringTemperatureKey, Value = Resources.Gost27577TemperatureC20, IsLock = true},
                new Parameter { Name = "CommonRounding", Value = "F5", Action = ActionId.StringParameter, IsLock = true },
                new Parameter { Name = Gost27577OctaneNumberFormat, Value = "F1", Action = ActionId.StringParameter, IsLock = true },
                new Parameter { Name = "CommonNewPdfPage", Value = true }
            }
        };
    }

    /// <summary>
    /// Subsections are added in a fixed order: reference check, settings, concentrations, octane
    /// number, then errors. The octane step reads the concentrations that the step before it
    /// computed.
    /// </summary>
    public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName) {
        _calcName = calcName;
        ReportSection section = new ReportSection {
            Name = CombineHelper.GetName(_calcName), 
            IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
            SubSections = new List<ReportSubSection>(),
        };

        // A chromatogram number of 0 is treated as no selection, and the report gets an empty
        // section with a message.
        if (data.Package.Chromatogram.Number == 0) {
            return section.ReturnEmptySection(Resources.NotSelectedChromatograms);
        }

        // The lookups below read extras whose keys join Id with these names, for example
        // Gost27577_2000MolarMass.
        var refDataNames = new[] { "MolarMass", "OctaneNumberMotor", "Temperatures2CompressFactors", "Temperatures2SumFactors", "Extras" };
        CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, refDataNames);

        string calcFromCalcsFileName = CombineBase.GetValue(settings.Calculations, _calcName, "CommonInputDataFromCalc", "");
        bool isInputDataFromCalc;
        _allPeaks = CombineHelper.GetInputData(data, calcFromCalcsFileName, out isInputDataFromCalc);
        // If the chosen calculation gives null or no peaks, the peaks of the package's own
        // chromatograms are used instead.
        if (_allPeaks == null || _allPeaks.Count < 1) {
            _allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.Own);
        }

        section.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, new List<PeakWrapper>[] { _allPeaks }));

        // Only the octane format is requested as an extra setting for the report's settings table.
        string[] needSettings = { Gost27577OctaneNumberFormat };

        // Input taken from another calculation is always molar. The stored setting is overwritten
        // so that the settings table in the report shows it. This assumes that settings for this
        // calculation name exist and contain CommonConcType; otherwise the call fails on null.
        if (isInputDataFromCalc) {
            var concType = settings.Calculations.FirstOrDefault(c => c.Name == _calcName).
                Parameters.Where(p => p.Name == "CommonConcType").ToList().FirstOrDefault();
            concType.Value = ConcType.Molar;
            concType.EnumString = "ConcType_Molar";
        }

        section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, needSettings));

        // The check must run before the concentration step, because that step and the octane step
        // both branch on its flags.
        var inputConcRow = CheckHandBookData(_allPeaks);
        var concSubSection = CalcAllConcentrations(data, settings, isInputDataFromCalc, inputConcRow);

        section.AddSubSection(concSubSection);

        var calcAddSubSection = CalcOctaneNumber(data, settings, inputConcRow);

        section.AddSubSection(calcAddSubSection);
        CombineHelper.AddErrors2ReportSection(data, _calcName, section);
        CombineBase.OutputTestData(data, settings.IsTestMode, _allPeaks, Id);

        // The final _allPeaks is stored here, which may be the list that CalcAllConcentrations
        // replaced, with the reference octane extras added.
        data.AddAllPeaksResult(_calcName, _allPeaks);
        return section;
    }

    /// <summary>
    /// Scans every peak's extras and lists the names of peaks without molar mass or compress
    /// factor. It also lists flammable peaks without an octane number, and sets the two permission
    /// flags from those lists.
    /// </summary>
    private static CheckHandBook CheckHandBookData(List<PeakWrapper> allpeaks) {
        var check = new CheckHandBook();
        var mmPeaks = new List<string>();
        var cfPeaks = new List<string>();
        var onPeaks = new List<string>();

        foreach (var peak in allpeaks) {
            var mm = peak.Extras.GetExtraValue("Gost27577_2000MolarMass", double.NaN);
            // The key ends in the number 20, giving "…CompressFactors20", which matches the 20 °C
            // metering temperature used in the recalculation.
            var cf = peak.Extras.GetExtraValue("Gost27577_2000Temperatures2CompressFactors" + 20, double.NaN);
            var on = peak.Extras.GetExtraValue("Gost27577_2000OctaneNumberMotor", double.NaN);
            if (double.IsNaN(mm)) {
                mmPeaks.Add(peak.Name);
            }
            if (double.IsNaN(cf)) {
                cfPeaks.Add(peak.Name);
            }
            // A missing octane number only counts for peaks whose flammability extra is "1". Peaks
            // without that extra default to "0" and are never listed.
            if (peak.Extras.GetExtraValue("Gost27577_2000Flammability", "0") == "1" && double.IsNaN(on)) {
                onPeaks.Add(peak.Name);
            }
        }

        // A name that lacks data in several peaks appears only once in the lists shown to the
        // user.
        mmPeaks = mmPeaks.Distinct().ToList();
        cfPeaks = cfPeaks.Distinct().ToList();
        onPeaks = onPeaks.Distinct().ToList();

        check.Peaks_mm = mmPeaks;
        check.Peaks_cf = cfPeaks;
        check.Peaks_on = onPeaks;
        check.CanRecalcConcentrations = true;
        check.CanCalcOctaneNumber = true;
        // Either missing molar mass or a missing compress factor blocks the mass and molar
        // recalculation, while the octane number needs only the octane list to be empty.
        if (check.Peaks_mm.Count > 0 | check.Peaks_cf.Count > 0) {
            check.CanRecalcConcentrations = false;
        }
        if (check.Peaks_on.Count > 0) {
            check.CanCalcOctaneNumber = false;
        }
        return check;
    }

    /// <summary>
    /// Recalculates the concentrations on _allPeaks in place and returns the table of the current
    /// chromatogram's peaks. It can also return only messages naming the peaks with missing
    /// reference data.
    /// </summary>
    private static ReportSubSection CalcAllConcentrations(CombineData data, CombineSettings settings, bool isInputDataFromCalc, CheckHandBook check) {
        var concSubSection = new ReportSubSection {
            Id = "IndComp",
            Name = Resources.Gost27577CommonConcentrations,
            Style = TableStyle.Standard,
            IsNumerableMessages = false,
            Table = new ReportTable()
        };

        var round = CombineBase.GetRoundFormat(settings.Calculations, _calcName); //Округление
        var concType = CombineBase.GetValue(settings.Calculations, _calcName, "CommonConcType", ConcType.Molar); //ConcType
        var concUnit = CombineBase.GetValue(settings.Calculations, _calcName, "CommonConcUnit", ConcUnit.Percent); //ConcUnit

        var canUseConcOfRefChrom = true;

        //новое нормирование соответствует ГОСТ 31369-2021
        Gost31369_2021ex.CalcConc2(_allPeaks);

        // Input from another calculation forces molar concentrations whatever the stored setting
        // holds.
        if (isInputDataFromCalc) {
            concType = ConcType.Molar;
        }
        // Mass and molar types take the recalculation path. Any other type, such as volume, takes
        // the older path, which never sets canUseConcOfRefChrom to false.
        if (concType == ConcType.Mass | concType == ConcType.Molar) {
            if (check.CanRecalcConcentrations) {
                //новые конц. mass, mol, volume соответствуют ГОСТ 31369-2021
                var settings1 = new Gost31369Settings {
                    ConcType = concType.ToString(),
                    MeteringTemperature = 20.0,
                    Pressure = 101.325,
                    ConcUnit = concUnit==ConcUnit.Percent? Gost31369ConcUnit.Percents: Gost31369ConcUnit.UnitFraction
                };

                // Normalisation must run before the molar mass, volume and concentration step,
                // which works on the normalised values.
                Gost31369_2021ex.NormalizationInputConc(_allPeaks, settings1, true);
                Gost31369_2021ex.GetMolarMassVolumeConc(_allPeaks, settings1, Gost27577_2000.Id);

                if (concUnit == ConcUnit.Percent) {
                    //Для совместимости со старыми расчетами с октановым числом
                    foreach (PeakWrapper peak in _allPeaks) {
                        // Each concentration and its second copy is scaled by 100 only when
                        // percent is chosen, for example 0.95 becomes 95.
                        peak.ConcMass.Value = peak.ConcMass.Value * 100;
                        peak.ConcMass2.Value = peak.ConcMass2.Value * 100;

                        peak.ConcMolar.Value = peak.ConcMolar.Value * 100;
                        peak.ConcMolar2.Value = peak.ConcMolar2.Value * 100;

                        peak.ConcVolume.Value = peak.ConcVolume.Value * 100;
                        peak.ConcVolume2.Value = peak.ConcVolume2.Value * 100;
                    }
                }

            } else {
                canUseConcOfRefChrom = false;
            }

        }
        else {
            //старый расчет
            _allPeaks = CombineHelper.GetAllNormalizedPeaks(_allPeaks);
            _allPeaks = CombineHelper.GetMolarMassVolumeConc(_allPeaks, settings.Calculations , Gost27577_2000.Id, _calcName, "20");

            if (concUnit == ConcUnit.PartOfOne) {
                foreach (var peak in _allPeaks) {
                    // In this path volume values are scaled down for part-of-one, for example 95.0
                    // becomes 0.95.
                    peak.ConcVolume.Value /= 100;
                    peak.ConcVolume2.Value /= 100;
                }
            }
        }

        if (canUseConcOfRefChrom) {
            // Mass and molar tables have four columns: component, volume, chosen type and
            // flammable. Any other type drops the third column, matching the cells added per row
            // below.
            concSubSection.SimpleHeaders = concType == ConcType.Mass ?
                                           new List<string> { Resources.CommonComponent, CombineHelper.GetConcHeader(ConcType.Volume, concUnit), CombineHelper.GetConcHeader(concType, concUnit), Resources.CommonFlammable } :
                                           concType == ConcType.Molar ?
                                           new List<string> { Resources.CommonComponent, CombineHelper.GetConcHeader(ConcType.Volume, concUnit), CombineHelper.GetConcHeader(concType,concUnit), Resources.CommonFlammable } :
                                           new List<string> { Resources.CommonComponent, CombineHelper.GetConcHeader(ConcType.Volume, concUnit), Resources.CommonFlammable };

            var chrom = data.Package.Chromatogram;
            // Only the current chromatogram's peaks are shown. If none carry its Id, every peak is
            // used instead.
            var chromPeaks = _allPeaks.Where(p => (p.ChromId == chrom.Id)).ToList();
            if (chromPeaks.Count == 0) {
                chromPeaks = _allPeaks;
            }

            double sumMass = 0, totalMass = 0;
            var sumVolume = chromPeaks.Sum(c => c.ConcVolume2.Value);
            if (concType == ConcType.Molar) {
                sumMass = chromPeaks.Sum(c => c.ConcMolar2.Value);
            }
            if (concType == ConcType.Mass) {
                sumMass = chromPeaks.Sum(c => c.ConcMass2.Value);
            }
            //нормируем введенные концентрации
            if (concUnit == ConcUnit.PartOfOne) {
                foreach (var peak in chromPeaks) {
                    // This divides the entered concentrations in place, before their sum is
                    // checked against 1.
                    peak.Conc2.Value = peak.Conc2.Value / 100;
                }
            }

            // sumNorm is checked against 100 or 1 below, while the table's sum row shows the
            // volume and mass or molar sums instead.
            var sumNorm = chromPeaks.Sum(c => c.Conc2.Value);
            
            foreach (var peak in chromPeaks) {
                var on = peak.OctaneNumberMotor(Id);
                var flammability = peak.Extras.GetExtraValue("Gost27577_2000Flammability", "0") == "1" ? "+" : "";
                // Stores each peak's octane number as an extra, and these extras stay on the peaks
                // saved by AddAllPeaksResult.
                peak.Extras.AddOrSet(new Extra {
                    Key = "Gost27577_2000RefOctaneNumberMotor",
                    Value = on
                });

                Cells cells = new Cells(new Cell(peak.Name, "R"), new Cell(peak.ConcVolume2.Value, round));
                if (concType == ConcType.Mass) { cells.AddCell(peak.ConcMass2.Value, round); }
                if (concType == ConcType.Molar) { cells.AddCell(peak.ConcMolar2.Value, round); }
                cells.AddCell(flammability, "R");
                concSubSection.Table.Add(cells);
            }
            
            var cellsSum = new Cells();
            cellsSum.Add(new Cell(Resources.CommonSum, CellStyle.Left, "R"));
            // Sums always use F2, whatever the rounding setting is.
            cellsSum.Add(new Cell(sumVolume, CellStyle.Left, "F2"));
            if (concType == ConcType.Mass | concType == ConcType.Molar) { cellsSum.AddCell(sumMass, "F2"); }
            cellsSum.AddCell("", "R");
            concSubSection.Table.Add(cellsSum);

            // The tolerance is 0.01: a sum of 99.995 passes, while 99.98 adds an error message.
            if (concUnit == ConcUnit.Percent && (Math.Abs(sumNorm - 100) > 0.01)) {
                concSubSection.Messages.AddCellError(string.Format(Resources.Gost27577ErrorSumInputConc, "100±0,01%"));
            }
            if (concUnit == ConcUnit.PartOfOne && (Math.Abs(sumNorm - 1) > 0.0001)) {
                concSubSection.Messages.AddCellError(string.Format(Resources.Gost27577ErrorSumInputConc, "1±0,0001"));
            }
        } else {
            if (check.Peaks_mm.Count > 0) {
                concSubSection.Messages.AddCellStringWithList(Resources.Gost27577NoMolarMass, check.Peaks_mm, CellStyle.Message);
            }
            if (check.Peaks_cf.Count > 0) {
                concSubSection.Messages.AddCellStringWithList(Resources.Gost27577NoCompressFactor, check.Peaks_cf, CellStyle.Message);
            }
        }
        return concSubSection;
    }

    /// <summary>
    /// Computes the motor octane number, the non-flammable volume sum and the oxygen volume
    /// fraction from the second volume concentrations. Each value goes in a row with its normative
    /// and acceptability.
    /// </summary>
    private static ReportSubSection CalcOctaneNumber(CombineData data, CombineSettings settings, CheckHandBook check) {
        var referencePackage = CombineHelper.GetReference(settings.Calculations, Id);
        var calcSubSection = new ReportSubSection {
            Id = "AddCalc",
            Name = Resources.Gost27577CalcOctaneNumber,
            Style = TableStyle.Standard,
            IsNumerableMessages = false,
            Table = new ReportTable()
        };

        double sumFlamComp = 0, odSum = 0, sumNotFlamComp = 0, fo = 0;
        var chrom = data.Package.Chromatogram;
        // Uses the same chromatogram filter and fallback as the concentration table, so both
        // tables describe the same peaks.
        var chromPeaks = _allPeaks.Where(p => (p.ChromId == chrom.Id)).ToList();
        if (chromPeaks.Count == 0) {
            chromPeaks = _allPeaks;
        }
        var concUnit = CombineBase.GetValue(settings.Calculations, _calcName, "CommonConcUnit", ConcUnit.Percent); //ConcUnit
        double koeff = 1;
        // For part-of-one input koeff lifts the non-flammable sum and the oxygen fraction back to
        // percent, so they can be compared with 7.0 and 1.0. For example 0.05 becomes 5, which
        // passes. The octane ratio needs no factor because its numerator and denominator scale
        // together.
        if (concUnit == ConcUnit.PartOfOne) { koeff = 100; }

        foreach (var peak in chromPeaks) {
            var on = peak.OctaneNumberMotor(Id);
            // A missing octane number counts as 0 in the product sum, so such a peak adds nothing
            // to the numerator.
            if (double.IsNaN(on)) {
                on = 0;
            }
            if (peak.Extras.GetExtraValue("Gost27577_2000Flammability", "0") == "1") {
                sumFlamComp += peak.ConcVolume2.Value;
            }

            // The product is summed over every peak, but the divisor below sums only flammable
            // peaks. For example, flammable volumes 60 and 40 with octane numbers 120 and 100 give
            // 11200 / 100 = 112.
            odSum += peak.ConcVolume2.Value * on;

            if (peak.Extras.GetExtraValue("Gost27577_2000Flammability", "0") != "1") {
                sumNotFlamComp += peak.ConcVolume2.Value * koeff;
            }

            //ищем синоним кислорода
            if (CombineBase.IsRefSynonim(referencePackage, peak.Name, "кислород")) {
                // A NaN oxygen concentration counts as 0. The non-flammable sum has no such guard
                // and shows "-" when it is NaN.
                fo += (double.IsNaN(peak.ConcVolume2.Value) ? 0 : peak.ConcVolume2.Value) * koeff;
            }
        }

        var round = CombineBase.GetValue(settings.Calculations, _calcName, "CommonRounding", "F5"); //Округление
        
        var sumNotFlamCompS = sumNotFlamComp.ToString(round);
        if (double.IsNaN(sumNotFlamComp)) { sumNotFlamCompS = "-"; }

        var sumNotFlamCompAcceptability = CombineHelper.GetAcceptability(sumNotFlamComp <= 7.0);

        var foS = fo.ToString(round);
        var foAcceptability = CombineHelper.GetAcceptability(fo <= 1.0);

        double motor = double.NaN;
        string motorS = "-";
        string motorAcceptability = "";
        // When any flammable peak lacks an octane number, motor stays NaN and is shown as "-" with
        // no acceptability.
        if (check.CanCalcOctaneNumber) {
            motor = odSum / sumFlamComp;
            string gost27577OctaneNumberFormat = Gost27577OctaneNumberFormat;
            var format = CombineBase.GetValue<string>(settings.Calculations, _calcName, gost27577OctaneNumberFormat, "F1");
            motorS = motor.ToString(format);
            // Parsing the formatted text back means the check uses the value shown. For example,
            // 104.96 with F1 becomes "105.0", then 105, which passes the 105 limit.
            motor = double.Parse(motorS);
            motorAcceptability = CombineHelper.GetAcceptability(motor >= 105);
        }

        var pars = new List<string> { Resources.Gost27577OctaneNumMotor, Resources.Gost27577SumNonFlammableComponents, Resources.Gost27577VolumeFractionOxygen };
        // These lists run in parallel, one entry per row, so each must keep the same length as
        // pars.
        var sss = new List<double>() { motor, sumNotFlamComp, fo };
        var sss2 = new List<string>() { motorS, sumNotFlamCompS, foS };
        var sss3 = new List<string>() { "105", "7,0", "1,0" };
        var sss4 = new List<string>() { motorAcceptability, sumNotFlamCompAcceptability, foAcceptability };

        calcSubSection.SimpleHeaders = new List<string> { Resources.Gost27577Parameter, Resources.CommonValue, Resources.CommonNormative, Resources.CommonAcceptability };

        for (int i = 0; i <= (pars.Count - 1); i++) {
            // The cell holds the number, while ValueString supplies the text shown, such as "-"
            // for a missing value.
            calcSubSection.Table.Add(new Cells(
                new Cell(pars[i], "R"),
                new Cell(sss[i], CellStyle.Bold, "R") { ValueString = sss2[i] },
                new Cell(sss3[i], "R"),
                new Cell(sss4[i], "R")
                ));
        }

        // Lists the flammable peaks without an octane number below the table, which explains an
        // octane value of "-".
        if (check.Peaks_on.Count > 0) {
            calcSubSection.Messages.AddCellStringWithList(Resources.Gost27577NoOctaneNumber, check.Peaks_on, CellStyle.Message);
        }
        return calcSubSection;
    }
}

/// <summary>
/// CheckHandBookData fills these, and both calculation methods read them to choose between the
/// computed values and the lists of missing data.
/// </summary>
public class CheckHandBook {
    public List<string> Peaks_mm { get; set; } //список пиков, для которых не рассчитана молярна масса
    public List<string> Peaks_cf { get; set; } //список пиков, для которых не рассчитан коэффициент сжимаемости
    public List<string> Peaks_on { get; set; } //список пиков, для которых не рассчитано октановое число
    public bool CanRecalcConcentrations { get; set; } //достаточно ли информации для пересчета концентраций
    public bool CanCalcOctaneNumber { get; set; } //достаточно ли информации для расчета октановое числа
}
}
