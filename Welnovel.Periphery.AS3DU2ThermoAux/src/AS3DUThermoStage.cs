/*
 * Panel stage that holds the AS3DU settings passed to its constructor. Its base id joins the
 * plugin ID and the stage type with an underscore, and its name is a localized resource string.
 */
namespace Welnovel.Periphery.AS3DU2ThermoAux
{
    using Welnovel.Periphery.ASCommon;
    using Welnovel.Periphery.AS3DU;

    /// <summary>
    /// Этап пробоподготовки
    /// </summary>
    public class AS3DUThermoStage : PanelStage
    {
        public AS3DUThermoStage(AS3DUSettings settings, PanelStageType stageType)
            : base($"{Plugin.ID}_{stageType}")
        {
            Settings = settings;
            Name = Properties.Resources.Stage_Sampling;
        }

        public AS3DUSettings Settings { get; set; }
    }
}
