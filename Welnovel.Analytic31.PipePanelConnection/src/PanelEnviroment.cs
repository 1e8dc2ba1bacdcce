/*
 * Pressure and temperature doubles, read in that order by PanelPipeClient.GetEnviroment.
 */
namespace Welnovel.Analytic31.PipePanelConnection
{
    public class PanelEnviroment
    {
        public double Pressure { get; set; }
        public double Temperature { get; set; }
    }
}
