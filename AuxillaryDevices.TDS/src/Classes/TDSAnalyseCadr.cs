/*
 * Declares the parameter layout of the cadr used for analysis methods: the header common to the
 * TDS cadrs, then groups for preparation, blowdown, desorption, analysis, cleaning and general
 * settings. TDSCompiler.Compile creates it for MethodType.Analysis, passes it the collected
 * parameter list and returns its WorkArray.
 */
using Welnovel.Common.CadrWrapper;

namespace Welnovel.Panel.Periphery.TDS.Classes
{
    public class TDSAnalyseCadr : Cadr
    {
        public TDSAnalyseCadr()
        {
            // This single factor is handed to every ShortDoubleParameter below, so they all share
            // one scale.
            const int k10 = 10;
            
            // The same five parameters open all four TDS cadrs. Compile appends values for each of
            // them to the stage parameters: the name, both vial numbers, uint.MaxValue as the vial
            // id, and the method type.
            Add(new FixedAnsiStringParameter(MethodParamId.MethodName, TDSCompiler.NameLength));
            Add(new ByteIntParameter(MethodParamId.VialNumber));
            Add(new ByteIntParameter(MethodParamId.VialNumberReserv));
            Add(new UIntParameter(MethodParamId.VialId));
            Add(new ShortEnumParameter<MethodType>(MethodParamId.CadrType));

            Add(new ShortDoubleParameter(MethodParamId.PrepareTrapTemp, k10));
            Add(new ShortDoubleParameter(MethodParamId.PrepareGasCarierRate, k10));

            Add(new ShortDoubleParameter(MethodParamId.BlowdownSorbTemp, k10));
            Add(new ShortDoubleParameter(MethodParamId.BlowdownGasCarierRate, k10));
            Add(new FloatParameter(MethodParamId.BlowdownTime));

            Add(new ShortDoubleParameter(MethodParamId.DesorbtionSorbTemp, k10));
            Add(new ShortDoubleParameter(MethodParamId.DesorbtionGasCarierRate, k10));
            Add(new FloatParameter(MethodParamId.DesorbtionTime));

            Add(new ByteIntParameter(MethodParamId.AnalyseFlowDivision));
            Add(new ShortParameter(MethodParamId.AnalyseHeatSpeed));
            Add(new ShortDoubleParameter(MethodParamId.AnalyseTrapTemp, k10));
            Add(new FloatParameter(MethodParamId.AnalyseTime));

            Add(new ShortDoubleParameter(MethodParamId.CleanSorbTemp, k10));
            Add(new ShortDoubleParameter(MethodParamId.CleanGasCarierRate, k10));
            Add(new FloatParameter(MethodParamId.CleanTime));

            Add(new ShortDoubleParameter(MethodParamId.CraneTemp, k10));
            Add(new ShortDoubleParameter(MethodParamId.LineTemp, k10));
            // Compile fills ChromAnalyseTime from the vial's sample analysis time, and of the four
            // cadrs only this one declares it.
            Add(new FloatParameter(MethodParamId.ChromAnalyseTime));
            Add(new ShortDoubleParameter(MethodParamId.Impermeability, k10));
            Add(new ByteEnumParameter<TDSGases>(MethodParamId.GasCarierType));
            Add(new ByteEnumParameter<TDSGasesBlowdown>(MethodParamId.GasBlowdownType));
            Add(new ByteBoolParameter(MethodParamId.UseReservTube));

            // This runs only after the last Add, once the whole parameter set is registered.
            CreateWorkArray();
        }
    }
}
