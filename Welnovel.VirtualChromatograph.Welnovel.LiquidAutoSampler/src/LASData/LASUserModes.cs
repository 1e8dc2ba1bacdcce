using System.Collections.ObjectModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    /// <summary>
    /// Autosampler user modes class.
    /// </summary>
    public class LASUserModes : ObservableCollection<LasProgMode>
    {
    }
}
