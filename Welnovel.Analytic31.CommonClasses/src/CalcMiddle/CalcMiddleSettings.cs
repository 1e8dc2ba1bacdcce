/*
 * Holds the averaging settings for ten formula result slots plus a repeat count, and round-trips
 * them through a Base64 string. Loading merges into the existing rules by Key rather than
 * replacing the array, so the ten slots survive any input. MiddleCalc reads the split rule lists
 * from GetMiddleRules and GetRecalcRules.
 */
namespace Welnovel.Analytic31.CommonClasses.CalcMiddle
{
    using Chromatogram.Model.Helpers;
    using System;
    using System.Linq;

    [Serializable]
    public class CalcMiddleSettings
    {
        private int _countRepeat;

        /// <summary>
        /// Creates one rule per slot, keyed 0 to 9, matching the ten FormulaResult slots that
        /// MiddleCalc reads and writes.
        /// </summary>
        public CalcMiddleSettings()
        {
            this.MiddleFormulaRules = new MiddleFormulaRule[10];
            for (int i = 0; i < 10; i++)
            {
                this.MiddleFormulaRules[i] = new MiddleFormulaRule { Key = i };
            }
        }

        public MiddleFormulaRule[] MiddleFormulaRules { get; set; }

        /// <summary>
        /// The stored value is kept as set, but every read passes it through Utils.MakeInRange with
        /// bounds 1 and 20.
        /// </summary>
        public int CountRepeat
        {
            get
            {
                return Utils.MakeInRange<int>(this._countRepeat, 1, 20);
            }
            set
            {
                this._countRepeat = value;
            }
        }

        public string SaveToString() =>
            Serializer.SerializeToBase64String(this);

        /// <summary>
        /// Null or empty input leaves the settings untouched. The string is first read as a whole
        /// settings object, then as a bare rule array; if both attempts fail, the exception is
        /// swallowed and nothing changes.
        /// </summary>
        public void LoadFromString(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    this.ApplyFromOther(Serializer.DeserializeFromBase64String<CalcMiddleSettings>(value));
                }
                catch (Exception)
                {
                    try
                    {
                        // A bare array carries no repeat count, so CountRepeat comes from this new
                        // object's unset field.
                        this.ApplyFromOther(new CalcMiddleSettings
                        {
                            MiddleFormulaRules = Serializer.DeserializeFromBase64String<MiddleFormulaRule[]>(value)
                        });
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Copies only each rule's Type onto the existing rule with the same Key. Incoming rules
        /// with keys not present here are dropped.
        /// </summary>
        private void ApplyFromOther(CalcMiddleSettings settings)
        {
            if (settings != null)
            {
                this.CountRepeat = settings.CountRepeat;
                foreach (MiddleFormulaRule rule in settings.MiddleFormulaRules)
                {
                    MiddleFormulaRule rule2 = this.MiddleFormulaRules.FirstOrDefault<MiddleFormulaRule>(a => a.Key == rule.Key);
                    if (rule2 != null)
                    {
                        rule2.Type = rule.Type;
                    }
                }
            }
        }

        /// <summary>
        /// Rules averaged across chromatograms; Recalc rules and any other types are left out.
        /// </summary>
        public MiddleFormulaRule[] GetMiddleRules() =>
            (from a in this.MiddleFormulaRules
                where (a.Type == FormulaRuleType.IgnoreZero) || (a.Type == FormulaRuleType.WithZero)
                select a).ToArray<MiddleFormulaRule>();

        public MiddleFormulaRule[] GetRecalcRules() =>
            (from a in this.MiddleFormulaRules
                where a.Type == FormulaRuleType.Recalc
                select a).ToArray<MiddleFormulaRule>();
    }
}
