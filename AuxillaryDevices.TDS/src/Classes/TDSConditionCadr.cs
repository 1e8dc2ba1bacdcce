/*
 * Declares the cadr for Conditioning methods: the shared header, the blowdown stage's sorbent
 * temperature, gas rate and time, then the crane, line, impermeability and blowdown-gas settings.
 * Compile selects it for MethodType.Conditioning and returns its WorkArray.
 */
using Welnovel.Common.CadrWrapper;

namespace Welnovel.Panel.Periphery.TDS.Classes
{
    public class TDSConditionCadr : Cadr
    {
        public TDSConditionCadr()
        {
            const int k10 = 10;

            Add(new FixedAnsiStringParameter(MethodParamId.MethodName, TDSCompiler.NameLength));
            Add(new ByteIntParameter(MethodParamId.VialNumber));
            Add(new ByteIntParameter(MethodParamId.VialNumberReserv));
            Add(new UIntParameter(MethodParamId.VialId));
            Add(new ShortEnumParameter<MethodType>(MethodParamId.CadrType));
            // The analysis cadr's blowdown group declares these same three ids.
            Add(new ShortDoubleParameter(MethodParamId.BlowdownSorbTemp, k10));
            Add(new ShortDoubleParameter(MethodParamId.BlowdownGasCarierRate, k10));
            Add(new FloatParameter(MethodParamId.BlowdownTime));
            Add(new ShortDoubleParameter(MethodParamId.CraneTemp, k10));
            Add(new ShortDoubleParameter(MethodParamId.LineTemp, k10));
            Add(new ShortDoubleParameter(MethodParamId.Impermeability, k10));
            Add(new ByteEnumParameter<TDSGasesBlowdown>(MethodParamId.GasBlowdownType));
            CreateWorkArray();
        }
    }
}
