/*
 * The two kinds of correction ProcessAction handles; their display text comes from resources
 * through ResourceEnumConverter.
 */
using System.ComponentModel;
using Welnovel.Chromatogram.BaselineCorrection.Process.Helpers;

namespace Welnovel.Chromatogram.BaselineCorrection.Process.Classes
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum CorrectionType
    {
        CutPeaks, // truncate peak
        Inversion // inversion baseline
    }
}
