/*
 * Describes one syringe's limits and converts a volume into a step count. The conversion uses the
 * shared ASStatic.PP3 factor, which ASConfig.ASType sets, so results depend on the configured
 * type.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Panel.Periphery.ASCommon
{
  public class ASSyringe
  {
    public const int SafeSpeed = 4;
    public const int MaxSpeed = 10;
    public const int MinSpeed = 1;

    public const double CriticalVolumeKoeff = 0.7;

    /// <summary>
    /// With the 0.7 factor, a MaxVolume of 500 gives a CriticalVolume of 350.
    /// </summary>
    public double CriticalVolume => MaxVolume * CriticalVolumeKoeff;

    [Localizable(false)]
    public string Guid { get; set; }

    public string Name { get; set; }
    public double MaxVolume { get; set; }
    public double ScaleLength { get; set; }
    public double NeedleLength { get; set; }

    public double? MaxEvaporatorDepth { get; set; }

    private bool _isUpWashingEnabled;
    public bool IsAirSyringe { get; set; }

    public bool IsUpWashingEnabled
    {
      // An air syringe always reports false, whatever value was stored.
      get { return !IsAirSyringe && _isUpWashingEnabled; }
      set { _isUpWashingEnabled = value; }
    }

    public ASSyringe()
    {
      IsAirSyringe = false;
      IsUpWashingEnabled = false;
    }

    public ushort VolumeToSteps(double volume)
    {
      // With PP3 0.274, MaxVolume 10 and ScaleLength 60, the divisor is about 0.0457, so volume 1
      // gives 21.9 steps, which rounds to 22.
      return (ushort)Math.Round(volume / (ASStatic.PP3 * MaxVolume / ScaleLength), MidpointRounding.AwayFromZero);
    }
  }
}
