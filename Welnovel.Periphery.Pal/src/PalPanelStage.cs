/*
 * Panel stage carrying a job and a pre-stage flag, named from this module and the Run stage type.
 */
using System;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.Pal
{
    public class PalPanelStage : PanelStage
    {
        public IPalJob Job { get; set; }
        public Boolean IsPreStage { get; set; }

        public PalPanelStage()
            : base(string.Format("{0}_{1}", "Welnovel.Periphery.Pal", PanelStageType.Run))
        { }

    }
}
