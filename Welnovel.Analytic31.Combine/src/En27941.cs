/*
 * Builds the report section for the EN 27941 C2–C4 hydrocarbon calculation. GetReportSection loads
 * the peaks, attaches molar-mass reference data, normalizes them and derives concentrations. It
 * then adds three tables: component concentrations for the current chromatogram, repeatability
 * across reference-mixture chromatograms, and reproducibility against a stored per-peak value. The
 * private table builders read the static fields _allPeaks and _calcName, so they work only after
 * GetReportSection has assigned them. GetNormative supplies the permitted range limits that both
 * precision tables compare against.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations { 
  using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

  /// <summary>
  /// Расчет Углеводороды С2-С4. Методика расчёта согласно EN 27941:2009
  /// </summary>
  public class En27941
  {
    public const string Id = "En27941";
    public const string En27941Iso = "En27941Iso";
    public const string En27941Gost = "En27941Gost";
    public const string En27941DinEn = "En27941DinEn";
    public const string En27941Dstu = "En27941Dstu";
    public const int Version = 1;
    /// <summary>
    /// Lookup keys for the phase, gas type and reproducibility-source parameters; they must equal
    /// the Parameter names created in DefaultSettings, or GetValue falls back to its defaults.
    /// </summary>
    private const string En27941PhaseKey = "En27941Phase";
    private const string En27941GasTypeKey = "En27941GasType";
    private const string En27941ValueForReproducebiliry = "En27941ValueForReproducebiliry";
    /// <summary>
    /// Shared peak list across all chromatograms; it is reassigned at each preparation step and
    /// again in CalcAllConcentrations.
    /// </summary>
    private static List<PeakWrapper> _allPeaks;
    private static string _document;
    private static string _calcName;

    /// <summary>
    /// Returns a fresh settings object on each call with every parameter at its default; the Ids
    /// array lets one calculation answer to all five identifiers.
    /// </summary>
    public static CalculationSettings DefaultSettings()
    {
      CalculationSettings result = new CalculationSettings {
        Id = Id,
        Ids = new[] { Id, En27941DinEn, En27941Dstu, En27941Gost, En27941Iso },

        Version = 3,
        IsActive = true,
        IsEnabled = true,
        Parameters = new ObservableCollection<Parameter>
        {
          new Parameter {
            Name = "CommonReference",
            IsLock = true,
            Action = ActionId.GetDictionary,
            Value = Resources.CommonEmbedded
          },

          new Parameter {
            Name = "CommonConcType",
            Value = ConcType.Molar
          },

          new Parameter {
            Name = "CommonConcUnit",
            Value = ConcUnit.Percent
          },

          new Parameter {
            Name = En27941PhaseKey,
            Value = En27941Phase.Liquid
          },

          new Parameter {
            Name = En27941GasTypeKey,
            Value = En27941GasType.Propane
          },

          new Parameter {
            Name = En27941ValueForReproducebiliry,
            Value = Resources.CommonNumber + " 0",
            Values = new List<string>(new [] {
              Resources.CommonNumber + " 0",
              Resources.CommonNumber + " 1",
              Resources.CommonNumber + " 2",
              Resources.CommonNumber + " 3",
              Resources.CommonNumber + " 4",
              Resources.CommonNumber + " 5",
              Resources.CommonNumber + " 6",
              Resources.CommonNumber + " 7",
              Resources.CommonNumber + " 8",
              Resources.CommonNumber + " 9",
            }),
            IsLock = true,
            Action = ActionId.GetValues,
          },

          new Parameter {
            Name = "CommonRounding",
            IsLock = true,
            Action = ActionId.GetRoundings,
            Value = "F3",
          },

          new Parameter {
            Name = "CommonNewPdfPage",
            Value = true
          },
        }
      };

      return result;
    }

    /// <summary>
    /// Проверяет расчетные настройки и пробрасывает на отчётную страницу...
    /// </summary>
    public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
    {
      // These static fields must be set before any helper below, because the private builders read
      // _calcName instead of taking it as an argument.
      _calcName = calcName;
      _document = CombineHelper.GetName(_calcName);
      ReportSection result = new ReportSection {
        Id = Id,
        Name = _document,
        IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
        SubSections = new List<ReportSubSection>()
      };

      // Chromatogram number 0 means none is selected; the section is returned with only a message
      // and no peaks are prepared or stored.
      if (data.Package.Chromatogram.Number == 0) {
        return result.ReturnEmptySection(Resources.NotSelectedChromatograms);
      }

      string[] componentProperties = new[] { "MolarMass" };
      // Order matters: reference molar masses are attached before normalization, and
      // concentrations are derived only from the normalized peaks.
      _allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.Unknown);
      CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, componentProperties, _allPeaks, true);
      _allPeaks = CombineHelper.GetAllNormalizedPeaks(_allPeaks);
      _allPeaks = CombineHelper.GetMolarMassVolumeConc(_allPeaks, settings.Calculations, Id, _calcName, "20");

      result.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, new[] { _allPeaks }));
      result.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, null));
      // The three tables are added in report order; only the repeatability table writes the
      // overall pass/fail result into data.
      result.AddSubSection(CalcAllConcentrations(data, settings));
      result.AddSubSection(CalcRepeatabilityMass(data, settings));
      result.AddSubSection(CalcReproducebilityMass(data, settings));

      CombineHelper.AddErrors2ReportSection(data, _calcName, result, true);
      CombineBase.OutputTestData(data, settings.IsTestMode, _allPeaks, Id, "");
      // The final peak list is stored under the calculation name after every table has been built.
      data.AddAllPeaksResult(_calcName, _allPeaks);

      return result;
    }

    /// <summary>
    /// Расчет концентраций: Ci
    /// </summary>
    private static ReportSubSection CalcAllConcentrations(CombineData data, CombineSettings settings)
    {
      ConcUnit resultUnit = CombineBase.GetValue<ConcUnit>(settings.Calculations, _calcName, "CommonConcUnit", ConcUnit.Percent);
      var result = new ReportSubSection {
        Id = "IndComp",
        Name = Resources.En589NormalizedCompound,
        Style = TableStyle.Light1,
        SimpleHeaders = new List<string> {
          Resources.CommonComponent,
          CombineHelper.GetConcHeader(ConcType.Molar, resultUnit),
          CombineHelper.GetConcHeader(ConcType.Mass, resultUnit)
        }
      };

      var strFormat = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
      // Values are scaled by 100 for any unit other than Percent; for example, 0.004 in a
      // non-percent unit is shown as 0.4.
      var multiplier = resultUnit == ConcUnit.Percent ? 1 : 100;
      _allPeaks = CombineHelper.GetMolarMassVolumeConc(_allPeaks, settings.Calculations, Id, _calcName, "20");

      var table = new ReportTable();
      var sumMass = 0.0;
      var sumMol = 0.0;
      var sumMassDien = 0.0;
      var sumMolDien = 0.0;
      // Only peaks of the currently selected chromatogram are listed; the ToList snapshot isolates
      // the loop from later reassignment of _allPeaks.
      foreach (var peak in _allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id).ToList()) {
        // Non-positive concentrations become NaN so that they are not shown as numbers.
        var concMol = peak.ConcMolar2.Value > 0 ? peak.ConcMolar2 : (DeltaValue)double.NaN;
        var concMass = peak.ConcMass2.Value > 0 ? peak.ConcMass2 : (DeltaValue)double.NaN;
        // Inclusion depends only on the molar value. A peak with positive molar but non-positive
        // mass concentration still gets a row (with a NaN mass cell), and its raw mass value still
        // enters the sum.
        if (!double.IsNaN(concMol.Value)) {
          sumMass += peak.ConcMass2.Value;
          sumMol += peak.ConcMolar2.Value;
          // Peaks marked by IsDien go into both the total and the unsaturated sums.
          if (peak.IsDien(Id)) {
            sumMassDien += peak.ConcMass2.Value;
            sumMolDien += peak.ConcMolar2.Value;
          }
          var row = new Cells(
            new Cell(peak.Name, "R"),
            new Cell(concMol.Value * multiplier, strFormat),
            new Cell(concMass.Value * multiplier, strFormat)
            );
          table.Add(row);
        }
      }

      Cells sumRow = new Cells(
        new Cell(Resources.CommonSum, CellStyle.BoldGray, "R"),
        new Cell(sumMol * multiplier, CellStyle.BoldGray, strFormat),
        new Cell(sumMass * multiplier, CellStyle.BoldGray, strFormat)
        );
      Cells sumDienRow = new Cells(
        new Cell(Resources.CommonUnsaturated, CellStyle.BoldGray, "R"),
        new Cell(sumMolDien * multiplier, CellStyle.BoldGray, strFormat),
        new Cell(sumMassDien * multiplier, CellStyle.BoldGray, strFormat)
        );
      // The two summary rows are appended after all component rows, total first.
      table.Add(sumRow);
      table.Add(sumDienRow);

      result.Table = table;
      result.Messages.AddCell(Resources.En589VolumeConcNote, "R");
      // The unsaturated molar sum is compared in percent, after scaling, so the 0.5 limit holds
      // whatever display unit is chosen.
      if (sumMolDien * multiplier > 0.5) {
        result.Messages.AddCellError(Resources.En589ErrorMolDien);
      }

      return result;
    }

    /// <summary>
    /// Определяет суммарную неопределенность s(r)
    /// </summary>
    private static ReportSubSection CalcRepeatabilityMass(CombineData data, CombineSettings settings)
    {
      // Repeatability table: one concentration column per reference-mixture chromatogram, then
      // range, limit and verdict.
      var result = new ReportSubSection {
        Id = "IndCompConv",
        Name = Resources.En27941RepeatabilityMass,
        Style = TableStyle.Light1,
        SimpleHeaders = new List<string>(), // Для проверку pdf и pptx отчетов
        AdditionalHeaders = new List<string>() // Для хранения в БД
      };

      var strFormat = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
      var resultUnit = CombineBase.GetValue<ConcUnit>(settings.Calculations, _calcName, "CommonConcUnit", ConcUnit.Percent);

      // The number of reference chromatograms fixes the column count; with none, rows hold only
      // the name, range, limit and verdict.
      Chromatogram[] refChroms = data.Package.AllChromatograms.Where(c => c.Purpose == ChromatogramPurpose.ReferenceMixture).ToArray();
      var mass = CombineHelper.GetConcHeader(ConcType.Mass, resultUnit);
      result.AdditionalHeaders.Add(Resources.CommonComponent);
      // Stored headers repeat the mass-concentration header once per chromatogram, while the
      // printed headers show "#<number>" instead.
      result.AdditionalHeaders.AddRange(Enumerable.Repeat(mass, refChroms.Length));
      result.AdditionalHeaders.Add(Resources.CommonRange);
      result.AdditionalHeaders.Add(Resources.CommonNormative);
      result.AdditionalHeaders.Add(Resources.CommonAcceptability);

      result.SimpleHeaders.Add(Resources.CommonComponent);
      result.SimpleHeaders.AddRange(refChroms.Select(c => string.Format("#{0}", c.Number)));
      result.SimpleHeaders.Add(Resources.CommonRange);
      result.SimpleHeaders.Add(Resources.CommonNormative);
      result.SimpleHeaders.Add(Resources.CommonAcceptability);

      var table = new ReportTable();
      var multiplier = resultUnit == ConcUnit.Percent ? 1 : 100;
      En27941Phase phase = CombineBase.GetValue<En27941Phase>(settings.Calculations, _calcName, En27941PhaseKey, En27941Phase.Liquid);
      En27941GasType gasType = CombineBase.GetValue<En27941GasType>(settings.Calculations, _calcName, En27941GasTypeKey, En27941GasType.Propane);
      var isAcceptability = true;
      // Rows are made per component name; the filter below uses ConcMass (not ConcMass2) and takes
      // matching peaks from every chromatogram, not only the reference ones.
      foreach (var group in _allPeaks.GroupBy(g => g.Name)) {
        var peaks = _allPeaks.Where(p => p.Name == group.Key && !double.IsNaN(p.ConcMass.Value) && p.ConcMass.Value > 0).ToList();
        // A name with no positive, non-NaN mass concentration produces no row.
        if (peaks.Count >= 1) {
          var row = new Cells(new[] { group.Key });
          // Cells are written for the reference chromatograms only, so the row length matches the
          // headers.
          foreach (var chromatogram in refChroms) {
            var peak = peaks.FirstOrDefault(p => p.Name == group.Key && p.ChromId == chromatogram.Id);
            // A reference chromatogram lacking this component gets a NaN cell, which keeps the
            // columns aligned.
            double concMass = peak == null ? double.NaN : peak.ConcMass.Value * multiplier;
            row.AddCell(concMass, strFormat);
          }

          // Range is max minus min. For example, 1.20, 1.35 and 1.28 give a range of 0.15 and an
          // average of 1.277; for gas-phase propane the limit is 0.05 below 1 and 0.2 from 1 up to
          // 5, so the average selects 0.2 and the row is acceptable.
          var minValue = peaks.Min(p => p.ConcMass.Value) * multiplier;
          var range = Math.Abs(peaks.Max(p => p.ConcMass.Value) * multiplier - minValue);
          row.AddCell(range, strFormat);
          var avgMass = peaks.Average(p => p.ConcMass.Value) * multiplier;
          var normative = GetNormative(phase, gasType, avgMass, true);
          // A NaN limit means no limit applies, so the row counts as acceptable.
          var acceptability = CombineHelper.GetAcceptability(range <= normative || double.IsNaN(normative));
          // A single unacceptable component makes the whole calculation fail in the stored result.
          if (acceptability == Resources.CommonUnacceptable) {
            isAcceptability = false;
          }
          row.AddCell(normative, strFormat);
          row.AddCell(acceptability, "R");

          table.Add(row);
        }
      }

      data.AddResult(_calcName, isAcceptability);
      result.Table = table;
      return result;
    }

    /// <summary>
    /// Определяет суммарную неопределенность s(R)
    /// </summary>
    private static ReportSubSection CalcReproducebilityMass(CombineData data, CombineSettings settings)
    {
      // Reproducibility table: X1 is the current mass concentration and X2 is a value stored with
      // the peak; their difference is checked against the reproducibility limit.
      ConcUnit resultUnit = CombineBase.GetValue<ConcUnit>(settings.Calculations, _calcName, "CommonConcUnit", ConcUnit.Percent);
      var result = new ReportSubSection {
        Id = "IndCompRep",
        Name = Resources.En27941ReproducebilityMass,
        Style = TableStyle.Light1,
        SimpleHeaders = new List<string>(), // Для проверку pdf и pptx отчетов
        AdditionalHeaders = new List<string>() // Для хранения в БД
      };

      var mass = CombineHelper.GetConcHeader(ConcType.Mass, resultUnit);
      result.AdditionalHeaders.Add(Resources.CommonComponent);
      result.AdditionalHeaders.Add(mass);
      result.AdditionalHeaders.Add(mass);
      result.AdditionalHeaders.Add(Resources.CommonRange);
      result.AdditionalHeaders.Add(Resources.CommonNormative);
      result.AdditionalHeaders.Add(Resources.CommonAcceptability);

      result.SimpleHeaders.Add(Resources.CommonComponent);
      result.SimpleHeaders.Add("X1");
      result.SimpleHeaders.Add("X2");
      result.SimpleHeaders.Add(Resources.CommonRange);
      result.SimpleHeaders.Add(Resources.CommonNormative);
      result.SimpleHeaders.Add(Resources.CommonAcceptability);

      var table = new ReportTable();
      var multiplier = resultUnit == ConcUnit.Percent ? 1 : 100;
      En27941Phase phase = CombineBase.GetValue<En27941Phase>(settings.Calculations, _calcName, En27941PhaseKey, En27941Phase.Liquid);
      En27941GasType gasType = CombineBase.GetValue<En27941GasType>(settings.Calculations, _calcName, En27941GasTypeKey, En27941GasType.Propane);
      var resultPattern = CombineBase.GetRoundFormat(settings.Calculations, _calcName);
      // The chosen entry, e.g. "CommonNumber 3", is reduced to "3", so the peak value key becomes
      // "Value3".
      var cX2 = CombineBase.GetValue<string>(settings.Calculations, _calcName, En27941ValueForReproducebiliry, Resources.CommonNumber + " 0").Replace(Resources.CommonNumber + " ", "");
      // Peaks are filtered by ConcMass, while X1 below is taken from ConcMass2.
      foreach (var peak in _allPeaks.Where(p => p.ChromId == data.Package.Chromatogram.Id && !double.IsNaN(p.ConcMass.Value) && p.ConcMass.Value > 0).ToArray()) {
        var values = peak.Doubles;
        var cX1 = peak.ConcMass2 * (DeltaValue)(double)multiplier;
        // The stored value is scaled the same way as X1 so that both are in the display unit.
        var cValueX2 = (double)CommonClasses.Common.GetValue(values, "Value" + cX2) * multiplier;
        // A missing or non-positive X2 gives a NaN range; the comparison below is then false, so
        // the row is acceptable only when the limit is also NaN. For example, X1 2.40 and X2 1.90
        // give 0.5, which meets the gas-propane limit of 0.5 at that level.
        var range = cValueX2 > 0 ? Math.Abs(cX1.Value - cValueX2) : double.NaN;
        var normative = GetNormative(phase, gasType, cX1.Value, false);
        var acceptability = CombineHelper.GetAcceptability(range <= normative || double.IsNaN(normative));

        table.Add(new Cells(new[] {
          new Cell(peak.Name, "R"),
          new Cell(cX1.Value, resultPattern),
          new Cell(cValueX2, resultPattern),
          new Cell(range, resultPattern),
          new Cell(normative, resultPattern),
          new Cell(acceptability, "R")}));
      }

      // Unlike repeatability, this verdict is shown but never stored in data.
      result.Table = table;
      return result;
    }

    /// <summary>
    /// Возвращает значение норматива 
    /// </summary>
    private static double GetNormative(En27941Phase phase, En27941GasType gasType, double concMass, bool isRepeatability)
    {
      // Liquid limits are fixed per gas type whatever the concentration; gas-phase limits depend
      // on the concentration band. NaN, for Other or an unmatched case, tells callers no limit
      // applies.
      switch (phase) {
        case En27941Phase.Liquid:
          switch (gasType) {
            case En27941GasType.Propane: return isRepeatability ? 0.25 : 1;
            case En27941GasType.Butane: return isRepeatability ? 0.25 : 2;
            case En27941GasType.Other: return double.NaN;
          }
          break;
        case En27941Phase.Gas:
          switch (gasType) {
            case En27941GasType.Propane:
              // Below 0.1 no limit is defined; bands are [0.1,1), [1,5) and 5 upward.
              if (concMass < 0.1) { return double.NaN; }
              if (concMass >= 0.1 && concMass < 1) { return isRepeatability ? 0.05 : 0.2; }
              if (concMass >= 1 && concMass < 5) { return isRepeatability ? 0.2 : 0.5; }
              if (concMass >= 5) { return isRepeatability ? 0.5 : 1; }
              break;
            case En27941GasType.Butane:
              // For butane the split is at 25: repeatability stays 0.5, and reproducibility rises
              // from 1 to 1.5.
              if (concMass < 25) { return isRepeatability ? 0.5 : 1; }
              if (concMass >= 25) { return isRepeatability ? 0.5 : 1.5; }
              break;
            case En27941GasType.Other: return double.NaN;
          }
          break;
      }

      // Reached for an unhandled phase and for a NaN concentration, since every band comparison is
      // then false.
      return double.NaN;
    }

  }
}
