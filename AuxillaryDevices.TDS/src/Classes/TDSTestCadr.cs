/*
 * Declares the cadr for TestClean methods: the shared header, the test stage's gas rate, flow
 * division, heating speed, trap temperature and time, then the common settings found in
 * TDSParametersTest. Compile constructs it for MethodType.TestClean.
 */
using Welnovel.Common.CadrWrapper;

namespace Welnovel.Panel.Periphery.TDS.Classes
{
    public class TDSTestCadr : Cadr
    {
        public TDSTestCadr()
        {
            const int k10 = 10;

            Add(new FixedAnsiStringParameter(MethodParamId.MethodName, TDSCompiler.NameLength));
            Add(new ByteIntParameter(MethodParamId.VialNumber));
            Add(new ByteIntParameter(MethodParamId.VialNumberReserv));
            Add(new UIntParameter(MethodParamId.VialId));
            Add(new ShortEnumParameter<MethodType>(MethodParamId.CadrType));

            Add(new ShortDoubleParameter(MethodParamId.TestGasCarierRate, k10));
            Add(new ByteIntParameter(MethodParamId.TestFlowDivision));
            Add(new ShortParameter(MethodParamId.TestHeatSpeed));
            Add(new ShortDoubleParameter(MethodParamId.TestTrapTemp, k10));
            Add(new FloatParameter(MethodParamId.TestTime));

            Add(new ShortDoubleParameter(MethodParamId.CraneTemp, k10));
            Add(new ShortDoubleParameter(MethodParamId.LineTemp, k10));
            Add(new ShortDoubleParameter(MethodParamId.Impermeability, k10));
            Add(new ByteEnumParameter<TDSGasesBlowdown>(MethodParamId.GasBlowdownType));
            // Here the carrier gas comes after the blowdown gas, which is the reverse of the order
            // in the analysis cadr.
            Add(new ByteEnumParameter<TDSGases>(MethodParamId.GasCarierType));
            CreateWorkArray();
        }
    }
}
