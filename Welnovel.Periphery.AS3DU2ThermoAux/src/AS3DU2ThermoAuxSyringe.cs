/*
 * Syringe variant whose sample-washing volume is never below half of MaxVolume: with MaxVolume
 * 10.0, a request of 2.0 yields 5.0, while 8.0 stays 8.0.
 */
using System;
using System.Linq;

using Welnovel.Periphery.AS2M24;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS3DU2ThermoAux
{
  public class AS3DU2ThermoAuxSyringe : AS24Syringe
  {
    public AS3DU2ThermoAuxSyringe(Syringe syringe)
      : base(syringe)
    { }

    public override double GetSampleWashingVolume(double volume)
    {
        return Math.Max(MaxVolume * 0.5, volume);
    }
  }
}
