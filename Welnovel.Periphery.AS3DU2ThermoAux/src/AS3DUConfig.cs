/*
 * Default settings for this sampler: 150 regular vials, 3 evaporators, piston speeds 224 and 128,
 * a waste vial depth range of 0 to 12, 4 wash vials and maximum depths of 26 and 41. Hardware
 * start is enabled.
 */
using System;
using System.Linq;

using Welnovel.Periphery.ASHS;
using Welnovel.PeripheryPlugin.Common;

using PeripheryResources = Welnovel.Periphery.AS3DU2ThermoAux.Properties.Resources;

namespace Welnovel.Periphery.AS3DU2ThermoAux
{
  public class AS3DUConfig : HSConfig
  {
    public AS3DUConfig()
    {
      this.MaxVialNumber = 150;
      this.EvaporatorsCount = 3;
      DefPistonSpeed = 224;
      MinPistonSpeed = 128;
      SlivVialDepth = 0.0;
      MinSlivVialDepth = 0.0;
      MaxSlivVialDepth = 12.0;
      CountWashVials = 4;
      MaxVialDepth = 26.0;
      MaxSolventVialDepth = 41.0;
      Syringes = CreateSyringes();
      Syringe = Syringes.FirstOrDefault();
      HardwareStart = true;
    }

    protected Syringes CreateSyringes()
    {
      var collection = Syringes.CreateEmpty();
      // The syringe is wrapped in AS3DU2ThermoAuxSyringe so the half-capacity minimum washing
      // volume applies; FirstOrDefault above selects this sole entry.
      collection.Add(new AS3DU2ThermoAuxSyringe(new Syringe
      {
        Name = PeripheryResources.Syringes_Init__10_мкл__шприц,
        Guid = "{3F26C011-FEE1-4E48-8F6F-9C6CC942B87E}",
        MaxVolume = 10.0,
        ScaleLength = 54.0,
        NeedleLength = 43.0,
        IsUpWashingEnabled = false,
        IsAirSyringe = false
      }));
      return collection;
    }
  }
}
