using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.Pal
{
    public class Panel24Stage : PanelStage
    {
        /// <summary>
        /// The stage key joins the plugin name and the pre-analysis stage type with an underscore.
        /// </summary>
        public Panel24Stage()
            : base(string.Format("{0}_{1}", "Welnovel.Periphery.Pal", PanelStageType.PreAnalytical))
        {
        }

        /// <summary>
        /// Both flags default to false.
        /// </summary>
        public bool IsStartStage { get; set; }

        public bool IsHardwareStart { get; set; }
    }
}
