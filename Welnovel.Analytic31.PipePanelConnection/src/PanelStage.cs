/*
 * Stage byte and time in minutes-divided form, filled by PanelPipeClient.GetStage.
 */
namespace Welnovel.Analytic31.PipePanelConnection
{
    public class PanelStage
    {
        public GCStage Stage { get; set; }
        public double Time { get; set; }
    }
}
