using System.ComponentModel;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ChromatogramPurpose
    {
        Analysis,
        Calibration,
        ReferenceMixture,
        Baseline,
        Sampling,
        Verification,
        Control,
        CalibrationControl,
        Average,
        /// <summary>
        /// Любая цель (отрицательное значение: GetChromatograms возвращает все хроматограммы)
        /// </summary>
        All = -1,
    }
}
