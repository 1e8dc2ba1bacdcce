/*
 * Message object that bundles MS data, a chromatogram and a flag about existing peaks; all three
 * are set once in the constructor and are read-only afterwards.
 */
using Welnovel.A4MSD.Data;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.ViewModel
{
    /// <summary>
    /// WCF AutoSearch Message
    /// </summary>
    internal class AutoSearchParam
    {
        public AutoSearchParam(IMSData msdData, Chromatogram.Model.Chromatogram chromatogram, bool isExistingPeaks)
        {
            MsdData = msdData;
            IsExistingPeaks = isExistingPeaks;
            Chromatogram = chromatogram;
        }
        public bool IsExistingPeaks { get; private set; }
        public IMSData MsdData { get; private set; }
        public Chromatogram.Model.Chromatogram Chromatogram { get; private set; }
    }
}
