/*
 * Holds six ints read in declaration order by PanelPipeClient.GetEmergencyInfo from one reply.
 */
namespace Welnovel.Analytic31.PipePanelConnection
{
    public class EmergencyInfo
    {
        public int flag1 { get; set; }
        public int flag2 { get; set; }
        public int flag3 { get; set; }
        public int deviceError { get; set; }
        public int reserved1 { get; set; }
        public int reserved2 { get; set; }
    }
}
