/*
 * A single stage produced by Device.GetStages, carrying the Settings that Device.Execute reads its
 * mode and channel from. Its Name comes from resources and its StageId is a fixed string.
 */
using System.Diagnostics.CodeAnalysis;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Periphery.Autostart
{
    internal class Stage : IPanelStage
    {
        public Settings Settings { get; private set; }

        public Stage(Settings settings)
        {
            Settings = settings;
        }

        public string Name => Properties.Resources.AnalysisStart;


        public string Status { get; private set; }
        public string StageId => "Welnovel.Periphery.Autostart_StartAnalysis";
    }
}
