/*
 * Stage record that carries the run settings into ANDevice.Execute, with a stage ID built from the
 * plugin ID and the stage type.
 */
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.ASAN2
{
    public class ASANStage:PanelStage
    {
        public ASANStage(ANSettings settings, PanelStageType stageType)
            : base($"{Plugin.ID}_{stageType}")
        {
            Settings = settings; 
        }

        public string Name => Welnovel.Periphery.ASAN.Properties.Resources.ANPanelStage_Name_Отбор_пробы;

        public ANSettings Settings { get; set; }
        public bool IsHardwareStart { get; set; }
    }
}
