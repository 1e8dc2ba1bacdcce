/*
 * Row shapes for report tables, each a set of string properties with public getters and setters.
 * Every value is already text, so numbers are formatted before a row is filled, and nothing here
 * checks or converts them. Unset properties are null.
 */
using System;

namespace Welnovel.Analytic31.Combine.Calculations
{
  public class FirstTable
  {
    public String Peak { set; get; }

    public String DetectLimitNormative { set; get; }

    public String DetectLimitValue { set; get; }

    public String DetectLimitAcceptability { set; get; }

    public String SignalNoiseNormative { set; get; }

    public String SignalNoiseValue { set; get; }

    public String ResolutionNeighboringPeak { set; get; }

    public String ResolutionNormative { set; get; }

    public String ResolutionValue { set; get; }
  }

  /// <summary>
  /// CalibrationCoefficients1 and 2 hold the compared values as text. Nothing here derives
  /// RelativeScopeReal or RelativeScopeAcceptability from them, so whoever fills a row must keep
  /// these columns consistent.
  /// </summary>
  public class CheckingDiscrepancyCalibrationCoefficients
  {
    public String Peak { set; get; }

    public String CalibrationCoefficients1 { set; get; }

    public String CalibrationCoefficients2 { set; get; }

    public String MethodOfCalcCoefficient { set; get; }

    public String RelativeScopeNormative { set; get; }

    public String RelativeScopeReal { set; get; }

    public String RelativeScopeAcceptability { set; get; }
  }

  public class GasCompositionUncertaintyAssessment
  {
    public String Peak { set; get; }

    public String Calc { set; get; }

    public String MolarValue { set; get; }

    public String MolarUncertainty { set; get; }

    public String MassValue { set; get; }

    public String MassUncertainty { set; get; }
  }

  public class CalculatingDiscrepancy
  {
    public String Peak { set; get; }

    public String MolarOperatingRangeMin { set; get; } 

    public String MolarOperatingRangeMax { set; get; } 

    public String ResolutionNormative { set; get; }

    public String ResolutionValue { set; get; }
  }

  public class ControlCorrectness
  {
    public String Peak { set; get; }

    public String MolarMeasured { set; get; }

    public String MolarSet { set; get; }

    public String DiscrepancyValue { set; get; }

    public String DiscrepancyNormative { set; get; }
  }
}
