/*
 * Sweeps one tune property, picked by reflection from the settings' type name, across a voltage
 * range. At each step it scans a narrow window around every configured mass and records each
 * mass's peak height. After the sweep the per-mass curves are scaled to a common maximum, summed,
 * median-filtered, and the property is set to the value at the highest point. Any failure puts the
 * original value back. Masses and VoltageIndex2Height are exposed with change notifications so the
 * curves can be shown while the sweep runs.
 */
using System;
using System.Collections.Generic;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;
using System.Linq;
using Welnovel.Msd.AutoTune.Helpers;

namespace Welnovel.Msd.AutoTune.Tunes
{
  public class LensTune : QueueItem
  {
    private readonly List<LensMass> _masses = new List<LensMass>();
    private readonly List<double> _voltageIndex2Height = new List<double>(4096);
    private LensSettings _settings;
    private double? _result;

    public LensTune()
    {
      // The setter turns null into default Lens2Voltage settings, so Settings is never null and
      // Name can switch on its Type.
      Settings = null;
    }

    public override string Name
    {
      get
      {
        return Settings.Type switch
               {
                   LensSettingsType.ElectronsEnergy => Resources.LensTune_ElectronsEnergy,
                   LensSettingsType.ElectronLensVoltage => Resources.LensTune_ElectronLens,
                   LensSettingsType.EmissionCurrent => Resources.LensTune_EmissionCurrent,
                   LensSettingsType.Lens1Voltage => Resources.LensTune_Lens1,
                   LensSettingsType.Lens2Voltage => Resources.LensTune_Lens2,
                   LensSettingsType.Lens3Voltage => Resources.LensTune_Lens3,
                   LensSettingsType.PrefilterOffset => Resources.LensTune_PrefilterOffset,
                   _ => string.Empty,
               };
      }
    }

    public LensSettings Settings
    {
      get { return _settings; }
      // Name depends on Settings.Type, so the setter also raises a change for "Name".
      set { SetProperty(ref _settings, value ?? new LensSettings(LensSettingsType.Lens2Voltage), "Settings", "Name"); }
    }

    public double? Result
    {
      get { return _result; }
      private set { SetProperty(ref _result, value, "Result"); }
    }

    private MethodScan CreateMethodScan(int mass)
    {
      // The window is 5 mass units wide, e.g. 66.5 to 71.5 for mass 69, and the duration is that
      // width divided by the scan rate.
      return new MethodScan()
      {
        MinMass = (mass - 2.5),
        MaxMass = (mass + 2.5),
        Duration = (5d   /   Settings.ScanRate)
      };
    }

    public IEnumerable<LensMass> Masses => _masses;

    public IList<double> VoltageIndex2Height => _voltageIndex2Height;

    private void RaiseVoltage2HeightChanged()
    {
      RaisePropertyChanged("VoltageIndex2Height");
    }

    /// <summary>
    /// Each curve is multiplied by the largest per-mass maximum divided by its own maximum, e.g.
    /// maxima 100 and 400 give factors 4 and 1. A curve whose maximum is zero gets factor 0, and
    /// the points are then summed index by index.
    /// </summary>
    private static IEnumerable<double> CalcSumVoltageIndex2Height(IList<LensMass> masses)
    {
      if (!masses.Any()) yield break;
      // Summing stops at the shortest curve, so all masses contribute to every point.
      var count = masses.Min(mass => mass.VoltageIndex2Height.Count);
      if (count <= 0) yield break;
      var massFactors = masses.Select(mass => mass.VoltageIndex2Height.Max()).ToArray();
      var maxMassFactor = massFactors.Max();
      massFactors = massFactors.Select(massFactor => massFactor.IsZero() ? 0 : maxMassFactor / massFactor).ToArray();
      for (int i = 0; i < count; i++)
      {
        yield return masses.Select((mass, massIndex) => mass.VoltageIndex2Height[i] * massFactors[massIndex]).Sum();
      }
    }

    /// <summary>
    /// Steps the tune value of the settings' type from MinVoltage to MaxVoltage, scanning every
    /// mass (with calibration gas) at each step; the heights, each mass scaled to the same peak,
    /// are summed and median-filtered (Filter points each side), and the value at the highest sum
    /// becomes the tune's. Result is that value.
    /// </summary>
    protected override bool Run(QueueState state, Action checkCancellation)
    {
      Result = null;
      var tune = state.Tune;
      // Settings.Type's name must match a Tune property name exactly, or the run fails.
      var property = typeof(Tune).GetProperty(Settings.Type.ToString());
      // The negated comparison also rejects a NaN step.
      if (property == null || Settings.Masses.Count == 0 || !(Settings.StepVoltage > 0)) return false;
      _masses.Clear();
      // One LensMass per mass in the same order, so scan.ScanIndex in the callback selects the
      // matching entry.
      _masses.AddRange(Settings.Masses.Select(mass => new LensMass()));
      _voltageIndex2Height.Clear();
      RaiseVoltage2HeightChanged();
      state.SetCalibrationGas(checkCancellation);
      var method = Method.Create(Settings.Masses.Select(CreateMethodScan));
      Log.Instance.Info("METHOD:" + Environment.NewLine + method);
      // Kept so every failure path below can restore the tune.
      var original = property.GetValue(tune, null);
      // Round absorbs floating-point error, e.g. a range of 0 to 10 in steps of 0.5 gives 21
      // steps.
      var count = (int)Math.Round((Settings.MaxVoltage - Settings.MinVoltage) / Settings.StepVoltage) + 1;
      for (var index = 0; index < count; index++)
      {
        checkCancellation();
        property.SetValue(tune, Settings.Index2Voltage(index), null);
        if (!state.Msd.SendMethodAndScan(method, tune, state.Noise, null, scan =>
          {
            var mass = _masses[scan.ScanIndex];
            mass.ScanBuilded = scan.Clone();
            // The height is the highest intensity in the window, or 0 for a scan with no values.
            mass.VoltageIndex2Height.Add(scan.Values.Count > 0 ? scan.Values.Max() : 0);
            mass.RaiseVoltage2HeightChanged();
          }))
        {
          // A failed scan restores the original value, leaving the tune unchanged.
          property.SetValue(tune, original, null);
          return false;
        }
      }
      // The median filter smooths the summed curve with Settings.Filter points on each side before
      // the peak search.
      _voltageIndex2Height.AddRange(CalcSumVoltageIndex2Height(_masses).ToArray().Median(Settings.Filter, checkCancellation));
      RaiseVoltage2HeightChanged();
      // Without any positive height there is no peak to choose, so the original value is restored.
      if (_voltageIndex2Height.Count == 0 || !(_voltageIndex2Height.Max() > 0))
      {
        property.SetValue(tune, original, null);
        return false;
      }
      // The index of the highest filtered sum is mapped back to the swept value through
      // Index2Voltage.
      var best = Settings.Index2Voltage(_voltageIndex2Height.IndexMax());
      property.SetValue(tune, best, null);
      Result = best;
      return true;
    }
  }
}
