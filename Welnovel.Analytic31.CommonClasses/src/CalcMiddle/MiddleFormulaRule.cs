/*
 * Key indexes a FormulaResult slot; Type selects averaging or recalculation for that slot.
 */
namespace Welnovel.Analytic31.CommonClasses.CalcMiddle
{
    using System;

    [Serializable]
    public class MiddleFormulaRule
    {
        public int Key { get; set; }

        public FormulaRuleType Type { get; set; }
    }
}
