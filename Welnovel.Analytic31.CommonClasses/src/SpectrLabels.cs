/*
 * Spectrum label visibility: never, always, or only on the percent axis or the mass (Units) axis.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public enum SpectrLabels
    {
        [Description("Не показывать подписи")]
        None,
        [Description("Всегда")]
        Always,
        [Description("Только для процентной оси")]
        Percent,
        [Description("Только для массовой оси")]
        Units,
    }
}
