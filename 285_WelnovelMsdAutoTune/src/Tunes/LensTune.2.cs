using System;
using System.Collections.Generic;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;
using System.Linq;

namespace Welnovel.Msd.AutoTune.Tunes
{
  public class LensTune : QueueItem
  {
    private readonly List<LensMass> _masses = new List<LensMass>();
    /// <summary>
    /// Heights by voltage step index; callers must raise the change notification themselves after
    /// editing it.
    /// </summary>
    private readonly List<double> _voltageIndex2Height = new List<double>(4096);
    private LensSettings _settings;
    private double? _result;

    public LensTune()
    {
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
      // A null value is replaced by Lens2Voltage settings, so Settings is never null and Name can
      // read Settings.Type.
      set { SetProperty(ref _settings, value ?? new LensSettings(LensSettingsType.Lens2Voltage), "Settings", "Name"); }
    }

    public double? Result
    {
      get { return _result; }
      private set { SetProperty(ref _result, value, "Result"); }
    }

    private MethodScan CreateMethodScan(int mass)
    {
      // Scans a window of 5 mass units centred on the mass; the duration is that width divided by
      // the scan rate.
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
    /// Sums the heights of all masses per voltage index after scaling each mass to the same peak
    /// height; yields nothing for no masses or empty lists.
    /// </summary>
    private static IEnumerable<double> CalcSumVoltageIndex2Height(IList<LensMass> masses)
    {
      if (!masses.Any()) yield break;
      // The sum runs only over indices every mass has, so lists of different lengths are cut to
      // the shortest.
      var count = masses.Min(mass => mass.VoltageIndex2Height.Count);
      if (count <= 0) yield break;
      var massFactors = masses.Select(mass => mass.VoltageIndex2Height.Max()).ToArray();
      var maxMassFactor = massFactors.Max();
      // A mass whose largest height is zero gets factor 0 so it adds nothing instead of dividing
      // by zero; others are scaled so their peak equals the largest peak, e.g. peaks 200 and 50
      // give factors 1 and 4.
      massFactors = massFactors.Select(massFactor => massFactor.IsZero() ? 0 : maxMassFactor / massFactor).ToArray();
      for (int i = 0; i < count; i++)
      {
        yield return masses.Select((mass, massIndex) => mass.VoltageIndex2Height[i] * massFactors[massIndex]).Sum();
      }
    }
  }
}
