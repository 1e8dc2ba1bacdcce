using System;

namespace Welnovel.Chromatogram.Manager
{
    /// <summary>Части пакета хроматограмм, которые сохраняются или читаются</summary>
    [Flags]
    public enum ChromatogramPackageDepth
    {
        MainChromatogram = 1,
        ExtraChromatograms = 2,
        Log = 4,
        ChanneslProperties = 8,
        /// <summary>
        /// Peaks, Markers and Samples sit in their own bit range, apart from the package part flags
        /// 1 to 8.
        /// </summary>
        Peaks = 0x1000,
        Markers = 0x2000,
        Samples = 0x4000,
        FullPackage = MainChromatogram | ExtraChromatograms | Log | ChanneslProperties | Peaks | Markers | Samples,
    }
}
