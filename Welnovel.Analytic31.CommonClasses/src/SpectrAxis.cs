/*
 * Spectrum axis choice: Units, which is described as mass, intensity percent, or retention time.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public enum SpectrAxis
    {
        [Description("Масса")]
        Units,
        [Description("Процент интенсивности")]
        Percent,
        [Description("Время удерживания")]
        RetentionTime
    }
}
