/*
 * Defines the general-settings stage for test methods. It has the same crane, line, blowdown-gas
 * and impermeability parameters as TDSParametersShort, plus a carrier gas type. These five ids
 * match the last five parameters of TDSTestCadr, which Compile builds for MethodType.TestClean.
 */
using Welnovel.Panel.Periphery.TDS.Properties;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.TDS.Classes
{
    public class TDSParametersTest:TDSStage
    {
        public Parameter<double> LineTemp { get; private set; }
        public Parameter<double> CraneTemp { get; private set; }
        public Parameter<TDSGases> GasCarierType { get; private set; }
        public Parameter<TDSGasesBlowdown> GasBlowdownType { get; private set; }
        public Parameter<double> Impermeability { get; private set; }
        public Parameter<bool> UseReservTube { get; private set; }
        public TDSParametersTest()
        {
            Init(Resources.TDSParameters_TDSParameters_Общие_параметры, true, "{26FB3F29-D32A-4550-AD42-E697BF6463A7}");
            IsSpecialParams = true;
            // The default of 200 lies inside the 40 to 350 line range that TDSStage defines.
            CraneTemp = CreateParameter(Resources.TDSParameters_TDSParameters_Температура_крана, 200, LineMinTemp, LineMaxTemp).SetId(MethodParamId.CraneTemp);
            LineTemp = CreateParameter(Resources.TDSParameters_TDSParameters_Температура_линии, 200, LineMinTemp, LineMaxTemp).SetId(MethodParamId.LineTemp);
            // Carrier gas and blowdown gas both default to He, each taken from its own enum,
            // TDSGases and TDSGasesBlowdown.
            GasCarierType = CreateParameter(Resources.TDSParameters_TDSParameters_Тип_газ_носителя, TDSGases.He).SetId(MethodParamId.GasCarierType);
            GasBlowdownType = CreateParameter(Resources.TDSParameters_TDSParameters_Тип_продувочного_газа, TDSGasesBlowdown.He).SetId(MethodParamId.GasBlowdownType);
            Impermeability = CreateParameter(Resources.TDSParameters_TDSParameters_Герметичность, 1d, 1d, 10d).SetId(MethodParamId.Impermeability);
        }
    }
}
