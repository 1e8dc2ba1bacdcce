/*
 * One concentration value taken from one chromatogram, keyed by its id and number, for a
 * component's statistics.
 */
namespace Welnovel.Analytic31.MDL
{
    public class MDLChromatogramInfo
    {
        //Конц.
        public double Concentration { get; set; }
        //Номер хрм.
        public int ChromatogramNumber { get; set; }
        //Идентификатор хрм.
        public string ChromatogramId { get; set; }
    }
}
