/*
 * Chooses what a load of a chromatogram package brings in, from the full package down to the main
 * chromatogram in several variants, or the passport alone.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public enum LoadOptions
    {
        [Description("Полная")]
        Full,
        [Description("Главная хроматограмма")]
        MainChromatogram,
        [Description("Главная хроматограмма с маркером")]
        MainChromatogramWithMarker,
        [Description("Главная хроматограмма для кэширования")]
        MainChromatogramForCache,
        [Description("Главная хроматограмма для паспорта")]
        MainChromatogramForPassport,
        [Description("Хроматограммы с кардиадрамм")]
        CacheChromatograms,
        [Description("Только паспорт")]
        Passport,
        // Analytic31View: loads whose result replaces only the chromatograms of the package shown.
        OnlyGraduations,
        /// <summary>
        /// Unlike the members above, these last two carry no Description attribute.
        /// </summary>
        OnlyChromatograms
    }
}
