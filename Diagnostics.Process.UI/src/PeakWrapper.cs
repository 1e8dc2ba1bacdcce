/*
 * Wraps a Peak so that property panels can browse its members.
 */
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers;
using Welnovel.Chromatogram.Model;

public class PeakWrapper : ClassWrapper
{
    public PeakWrapper(WrapperBase parent, string name, Peak peak) : base(parent, name, peak)
    {
    }
}
