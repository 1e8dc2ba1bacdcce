/*
 * Result objects for normative checks, arranged as an inheritance chain where each level adds
 * fields to its base. Constructors and setters are internal, so only this assembly creates and
 * fills them. NaN marks a value not yet computed, and IsNormal starts true, so a check reads as
 * passing until code sets it false.
 */
using System;

namespace Welnovel.Analytic31.Combine.Calculations
{
  public class NormativeCompareCheck
  {
    internal NormativeCompareCheck()
    {
      NormativHighValue = Double.NaN;
      IsNormal = true;
    }

    public double NormativHighValue { get; internal set; }

    public bool IsNormal { get; internal set; }
  }

  public class RangeNormativeCompareCheck : NormativeCompareCheck
  {
    public double NormativLowValue { get; internal set; }

    internal RangeNormativeCompareCheck()
    {
      NormativLowValue = double.NaN;
    }
  }

  public class CalcedNormativeCompareCheck : NormativeCompareCheck
  {
    internal CalcedNormativeCompareCheck()
    {
      CalcedValue = Double.NaN;
      RoundedCalcedValue = Double.NaN;
    }

    public double CalcedValue { get; internal set; }

    public double RoundedCalcedValue { get; internal set; }
  }

  public class CalcedRoundedNormativeCompareCheck : CalcedNormativeCompareCheck
  {
    internal CalcedRoundedNormativeCompareCheck()
    {
      RoundedNormativHighValue = double.NaN;
    }

    public double RoundedNormativHighValue { get; internal set; }
  }

  /// <summary>
  /// Derives from KoefNormativeCheck, so construction first runs the NormativeCompareCheck,
  /// CalcedNormativeCompareCheck and KoefNormativeCheck constructors. A new instance therefore also
  /// has CalcedKoef, CalcedValue and RoundedCalcedValue at NaN.
  /// </summary>
  public class GradNormativeCheck : KoefNormativeCheck
  {
    public double DeltaWithXa { get; internal set; }

    public bool IsGradCoefsEqual { get; internal set; }

    public double ActionLimitHigh { get; internal set; }

    public double ActionLimitLow { get; internal set; }

    /// <summary>
    /// Recomputed on each read as 75% of ActionLimitHigh, e.g. 4 gives 3, and it stays NaN while
    /// ActionLimitHigh is unset.
    /// </summary>
    public double WarningLimit { get { return 0.75*ActionLimitHigh; } }

    public bool NotPossibleCalcLimits { get; internal set; }

    public bool TooLessAnalysesForCalcLimits { get; internal set; }

    public bool TooMuchAnalysesForCalcLimits { get; internal set; }

    internal GradNormativeCheck()
    {
      DeltaWithXa = 0;
      IsGradCoefsEqual = true;
      ActionLimitHigh = double.NaN;
      ActionLimitLow = double.NaN;
      NotPossibleCalcLimits = false;
      TooLessAnalysesForCalcLimits = false;
      TooMuchAnalysesForCalcLimits = false;
    }
  }

  public class KoefNormativeCheck : CalcedNormativeCompareCheck
  {
    public double CalcedKoef { get; internal set; }

    internal KoefNormativeCheck()
    {
      CalcedKoef = double.NaN;
    }
  }

  public class RelKoefNormativeCheck : KoefNormativeCheck
  {
    /// <summary>
    /// Starts false, so a new instance reports it cannot run until code in this assembly sets it.
    /// </summary>
    public bool CanExecute { get; internal set; }

    internal RelKoefNormativeCheck()
    {
      CanExecute = false;
    }
  }

  public class ResolutionWithNextNormativeCheck : CalcedNormativeCompareCheck
  {
    public string NextPeakName { get; internal set; }

    internal ResolutionWithNextNormativeCheck()
    {
      NextPeakName = null;
    }
  }
}
