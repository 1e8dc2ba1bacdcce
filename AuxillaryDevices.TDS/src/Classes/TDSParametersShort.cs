/*
 * Defines a general-settings stage holding crane and line temperatures, blowdown gas type and
 * impermeability. Each parameter is tagged with the MethodParamId under which the clean and
 * conditioning cadrs declare that setting. When this stage belongs to a method, its parameters
 * join the flat list that TDSCompiler.Compile builds.
 */
using Welnovel.Panel.Periphery.TDS.Properties;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.TDS.Classes
{
    public class TDSParametersShort:TDSStage
    {
        public Parameter<double> LineTemp { get; private set; }
        public Parameter<double> CraneTemp { get; private set; }
        public Parameter<TDSGasesBlowdown> GasBlowdownType { get; private set; }
        public Parameter<double> Impermeability { get; private set; }

        public TDSParametersShort()
        {
            Init(Resources.TDSParameters_TDSParameters_Общие_параметры, true, "{11F0ABE9-C2ED-49B6-A93F-66EDBF9B975A}");
            IsSpecialParams = true;
            // Both temperatures start at 200 and are bounded by TDSStage's line limits of 40 to
            // 350. SetId gives each parameter the id the cadr classes declare.
            CraneTemp = CreateParameter(Resources.TDSParameters_TDSParameters_Температура_крана, 200, LineMinTemp, LineMaxTemp).SetId(MethodParamId.CraneTemp);
            LineTemp = CreateParameter(Resources.TDSParameters_TDSParameters_Температура_линии, 200, LineMinTemp, LineMaxTemp).SetId(MethodParamId.LineTemp);
            GasBlowdownType = CreateParameter(Resources.TDSParameters_TDSParameters_Тип_продувочного_газа, TDSGasesBlowdown.He).SetId(MethodParamId.GasBlowdownType);
            Impermeability = CreateParameter(Resources.TDSParameters_TDSParameters_Герметичность, 1d, 1d, 10d).SetId(MethodParamId.Impermeability);
        }
    }
}
