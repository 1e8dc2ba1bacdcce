/*
 * Enter-probe element that adds a RepeatInjection flag fixed at construction, which the connection
 * reads to skip the readiness check and chromatograph start for repeats.
 */
using System;

using Welnovel.Periphery.ASHS;

namespace Welnovel.Periphery.AS3DU2ThermoAux
{
  public class AS3DUThermoEnterProbe : HSEnterProbe
  {
    public AS3DUThermoEnterProbe(object vial, InjectionHS injection, int evaporatorNumber, int startChannel, Func<double, int> carretSteps, Func<double, int> volumeSpeed, Func<double, int> sec2HSTime, bool repeatInjection)
      : base(vial, injection, evaporatorNumber, startChannel, carretSteps, volumeSpeed, sec2HSTime)
    {
      this.RepeatInjection = repeatInjection;
    }

    public bool RepeatInjection { get; private set; }
  }
}
