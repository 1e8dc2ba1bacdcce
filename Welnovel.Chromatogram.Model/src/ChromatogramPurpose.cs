using System.ComponentModel;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Unknown takes 9 from its position, so adding a member above it renumbers it.
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ChromatogramPurpose
    {
        /// <summary>
        /// All is -1 so that it stays outside the positional range from 0.
        /// </summary>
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
        /// Цель не указана (пик результата Combine, не привязанный к одному запуску)
        /// </summary>
        Unknown,
        /// <summary>
        /// Любая цель (отрицательное значение: GetChromatograms возвращает все хроматограммы)
        /// </summary>
        All = -1,
    }
}
