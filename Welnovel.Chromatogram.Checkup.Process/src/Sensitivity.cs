/*
 * Wraps a Peak and exposes sensitivity results through WrapperBase's GetValue and Setvalue. The
 * values are stored in the peak's extras, keyed by the accessor method and labelled with resource
 * strings. Each result carries a SensitivityClearable value: NaN for the numbers and false for the
 * noise flag. The calibration function falls back to the peak's own unless one is assigned.
 */
using Welnovel.Chromatogram.Checkup.Process.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using System;
using System.Reflection;

namespace Welnovel.Chromatogram.Checkup.Process
{
  [Serializable]
  public class Sensitivity : WrapperBase
  {
    private readonly Peak _peak;

    public Sensitivity(Peak peak)
    {
      _peak = peak;
    }

    private CalibrationFunction _calibrationFunction;
    public CalibrationFunction SensitivityCalibrationFunction
    {
      // Until a function is assigned, this reads the peak's CalibrationFunc on every call.
      // Assigning null brings back that fallback.
      get { return _calibrationFunction ?? _peak.CalibrationFunc; }
      set { _calibrationFunction = value; }
    }

    [SensitivityClearable(double.NaN)]
    public double SensitivityValue
    {
      // The value lives in _peak.Extras, not in this object, so separate wrappers of the same peak
      // read and write the same values.
      get { return GetValue<double>(MethodInfo.GetCurrentMethod(), _peak.Extras); }
      set
      {
        Setvalue(MethodInfo.GetCurrentMethod(), _peak.Extras, value, Resources.Sensitivity_SensitivityValue);
      }
    }

    [SensitivityClearable(double.NaN)]
    public double SensitivityAverageValue
    {
      get { return GetValue<double>(MethodInfo.GetCurrentMethod(), _peak.Extras); }
      set
      {
        Setvalue(MethodInfo.GetCurrentMethod(), _peak.Extras, value, Resources.Sensitivity_SensitivityAverageValue);
      }
    }

    [SensitivityClearable(double.NaN)]
    public double SensitivityNoise
    {
      get { return GetValue<double>(MethodInfo.GetCurrentMethod(), _peak.Extras); }
      set
      {
        Setvalue(MethodInfo.GetCurrentMethod(), _peak.Extras, value, Resources.Sensitivity_SensitivityNoise);
      }
    }

    [SensitivityClearable(false)]
    public bool SensitivityIsNoiseNormal
    {
      get { return GetValue<bool>(MethodInfo.GetCurrentMethod(), _peak.Extras); }
      set
      {
        Setvalue(MethodInfo.GetCurrentMethod(), _peak.Extras, value, Resources.Sensitivity_SensitivityIsNoiseNormal);
      }
    }
  }
}
