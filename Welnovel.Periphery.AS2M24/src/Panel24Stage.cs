using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    public class Panel24Stage : PanelStage
    {
        /// <summary>
        /// Stage name is the plugin ID joined to the stage type, e.g.
        /// "Welnovel.Periphery.AS2M24_{stageType}".
        /// </summary>
        public Panel24Stage(PanelStageType stageType) : base($"{Plugin.ID}_{stageType}")
        {
        }

        public bool IsStartStage { get; set; }
        public bool IsHardwareStart { get; set; }
        public bool IsPrepareStage { get; set; }
    }
}
