/*
 * Device connection that accepts the sampler from its init frame and adjusts enter-probe handling
 * so that repeated injections neither build a readiness check nor start the chromatograph.
 */
using System;
using System.Linq;

using Welnovel.Periphery.ASHS;

namespace Welnovel.Periphery.AS3DU2ThermoAux
{
  public class AS3DUConnection : HSConnection
  {
    public AS3DUConnection(Action<byte[]> send, Action reset = null)
      : base(send, reset)
    {
    }

    protected override void ProcessInitCadr(byte[] cadr)
    {
      var hsConfigCadr = new HSConfigCadr();
      hsConfigCadr.GetDataFrom(cadr);
      // The device counts as correct only when it reports sampler type 14; settled before Init is
      // published.
      SetDeviceCorrectness(() => hsConfigCadr.SamplerType == 14);
      Init = hsConfigCadr;
    }

    protected override bool EnterProbeBuildCheckReady(HSEnterProbe ep, IHSVial vial)
    {
      // A readiness check is built only for a first injection with a start channel above 0, and
      // then only when the vial is not ready or already carries ImpossibleStartChromatograph.
      return !(ep as AS3DUThermoEnterProbe).RepeatInjection && ep.StartChannel > 0 && (!CheckReady(vial) || vial.Error.Contains(HSVialError.ImpossibleStartChromatograph));
    }

    protected override void EnterProbeBuildHardwareStartGC(HSEnterProbe ep)
    {
      var ath = ep as AS3DUThermoEnterProbe;
      // The chromatograph start is issued only when HardwareStart is set and the injection is not
      // a repeat.
      if (!ep.HardwareStart || ath.RepeatInjection)
        return;
      _compiler.StartGC(ep.StartChannel);
    }
  }
}
