namespace Welnovel.Analytic31.MSDCompare
{
    using Welnovel.Chromatogram.Model;

    public class MSDCompareResult
    {
        public MSDCompareResult(Chromatogram chromatogram)
        {
            Chromatogram = chromatogram;
        }
        
        public Chromatogram Chromatogram { get; private set; }
    }
}
