/*
 * Run settings for a sampling stage, whose analysis state is stored as a pipe-separated string of
 * evaporator number, incubation time and incubator number.
 */
using Welnovel.Periphery.ASAN;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS;

namespace Welnovel.Periphery.ASAN2
{
    /// <summary> Настройки запуска ДАЖ. </summary>
    public class ANSettings : HSSettingsBase<ANMethod, ANMethod, ANConfig>
    {
        public ANSettings(ASMethodStorage<ANMethod> methodStorage, ASMethodStorage<ANMethod> samplePreparationStorage)
            : base(methodStorage, samplePreparationStorage)
        {
            IncubatorNumber = 1;
        }

        protected override void SetAnalysisState(string value)
        {
            // Three fields are expected, and each is converted with its own default: 1 for
            // evaporator, 60 for incubation time and 1 for incubator.
            var arr = Parse(value, 3);
            EvaporatorNumber = ToInt(arr[0], 1);
            IncubationTime = ToInt(arr[1], 60);
            IncubatorNumber = ToInt(arr[2], 1);
        }

        protected override string GetAnalysisState()
        {
            // The field order must match the indices read in SetAnalysisState.
            return $"{EvaporatorNumber}|{IncubationTime}|{IncubatorNumber}";
        }
    }
}
