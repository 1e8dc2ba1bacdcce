/*
 * Selects the rule a formula applies: none, ignore zero, with zero or recalculation, each with a
 * Russian display Description.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses.CalcMiddle
{
    public enum FormulaRuleType
    {
        [Description("Без правила")]
        None,
        [Description("Игнорировать ноль")]
        IgnoreZero,
        [Description("С нулём")]
        WithZero,
        [Description("Пересчёт")]
        Recalc

    }
}
