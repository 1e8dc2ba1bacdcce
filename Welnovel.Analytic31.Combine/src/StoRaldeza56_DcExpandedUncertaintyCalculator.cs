/*
 * Given a component name and concentrations, looks up whether the component contains sulfur and
 * reads one of two band tables to give a repeatability limit, a sigma or a delta, plus the spread
 * of a series of determinations. The constructor builds the synonym dictionary once. Every public
 * method first calls HasSulfur, and that flag picks the table branch. Concentrations outside a
 * table give NaN, and rangeInfo then names the violated bound with an HTML-escaped < or >.
 * CalcWAbsoluteError returns the sulfur delta as is and converts the other delta from a percent of
 * the concentration.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Расчет характеристик точности для Дс
    /// </summary>
    public class StoRaldeza56_DcExpandedUncertaintyCalculator
    {
        /// <summary>
        /// Keys are names normalized by ToSynonym, so a caller's spelling matches whenever it
        /// normalizes to the same key as one of the component's Names.
        /// </summary>
        private readonly Dictionary<string, DistComponent> _componentBySynonym;

        public StoRaldeza56_DcExpandedUncertaintyCalculator(IEnumerable<DistComponent> components)
        {
            // Each entry in a component's Names becomes one (normalized name, component) pair.
            // ToDictionary throws ArgumentException if two names, from the same or different
            // components, normalize to the same key, so the lists must not overlap after
            // normalization.
            _componentBySynonym = components
                .SelectMany(c => c.Names, (component, synonymName) => new KeyValuePair<string, DistComponent>(synonymName.ToSynonym(), component))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// Метод расчета предела повторяемости
        /// </summary>
        /// <param name="name"></param>
        /// <param name="concentration"></param>
        /// <param name="count"></param>
        /// <param name="rangeInfo"></param>
        /// <returns></returns>
        public double CalcRepeatabilityLimit(string name, double concentration, int count, out string rangeInfo)
        {
            // rangeInfo stays empty when count is not 2 or 3, and also when the concentration
            // falls inside the table; the tables set it only when the value is out of range.
            rangeInfo = "";
            bool isH2S;
            // The sulfur flag picks the table branch. A name missing from the dictionary counts as
            // sulfur-free.
            var hasSulfur = HasSulfur(name, out isH2S);
            double result;

            switch (count)
            {
                // With two determinations the limit is read straight from the table, e.g. a sulfur
                // component at 0.003 gives 0.00006 + 0.25 × 0.003 = 0.00081.
                case 2:
                    result = CalcRepeatabilityLimit(concentration, hasSulfur, out rangeInfo);
                    break;
                // With three determinations the limit is 3.3 × sigma, e.g. a sulfur-free component
                // at 2 has sigma 4.0, giving 13.2.
                case 3:
                    result = 3.3 * GetSigma(concentration, hasSulfur, out rangeInfo);
                    break;
                // Any other count gives NaN with rangeInfo left empty.
                default:
                    result = double.NaN;
                    break;
            }


            return result;
        }

        /// <summary>
        /// Метод расчета приемлемости результатов определений. 
        /// </summary>
        /// <param name="name">Имя компонента</param>
        /// <param name="components">Входные компоненты</param>
        /// <param name="count">Количество определений</param>
        /// <returns></returns>
        public double CalcAcceptability(string name, IEnumerable<StoRaldeza56_Component> components, int count)
        {
            // The sulfur flag decides whether the spread is returned as is or scaled to a percent.
            bool isH2S;
            var hasSulfur = HasSulfur(name, out isH2S);

            // Seeding max with MinValue and min with MaxValue lets the first value set both. On an
            // empty sequence they stay seeded, max − min overflows to negative infinity, and abs
            // becomes positive infinity.
            double max = double.MinValue;
            double min = double.MaxValue;
            double sum = 0;
            // Only ConcMass is read from each determination; max, min and sum are gathered in one
            // pass.
            foreach (var aggregate in components.Select(c => c.ConcMass))
            {
                if (aggregate > max)
                {
                    max = aggregate;
                }
                if (aggregate < min)
                {
                    min = aggregate;
                }
                sum += aggregate;
            }
            // abs is the range of the series, e.g. 10.0 and 10.2 give 0.2. For a sulfur-free
            // component it is then scaled to count × abs × 100 / sum, which is range over mean in
            // percent when count equals the number of values: 2 × 0.2 × 100 / 20.2 ≈ 1.98.
            var abs = System.Math.Abs(max - min);

            // для серы - абсолютная ошибка
            if (!hasSulfur)
            {
                // для всех остальных - относительная ошибка
                return count * abs * 100 / sum;
            }
            // Only sulfur components reach this line. The range comes back unscaled, so count has
            // no effect on it.
            return abs;
        }

        #region Private Methods

        /// <summary>
        /// Метод расчета предела повторяемости
        /// </summary>
        /// <param name="x"></param>
        /// <param name="hasSulfur"></param>
        /// <param name="rangeInfo"></param>
        /// <returns></returns>
        private static double CalcRepeatabilityLimit(double x, bool hasSulfur, out string rangeInfo)
        {
            // Bands are checked in ascending order with inclusive upper bounds, so a boundary
            // value such as 0.001 falls in the lower band. Below the first bound or above the
            // last, result stays NaN and rangeInfo names the violated limit.
            rangeInfo = "";
            // A NaN x fails every comparison and ends in the final else, so it is reported as
            // above range.
            double result = double.NaN;
            // ***** для сероводорода и т.д. *****
            if (hasSulfur)
            {
                // сероводорода 
                if (x < 0.0002)
                {
                    rangeInfo = "&lt;0.0002";
                }
                else if (x >= 0.0002 && x <= 0.001)
                {
                    // Sulfur bands are linear in x, e.g. 0.0005 gives 0.00001 + 0.00031 = 0.00032.
                    result = 0.00001 + 0.31 * x;
                }
                else if (x > 0.001 && x <= 0.005)
                {
                    result = 0.00006 + 0.25 * x;
                }
                else if (x > 0.005 && x <= 0.01)
                {
                    result = 0.001 + 0.06 * x;
                }
                else if (x > 0.01 && x <= 0.05)
                {
                    result = 0.0001 + 0.14 * x;
                }
                else if (x > 0.05 && x <= 0.5)
                {
                    result = 0.002 + 0.11 * x;
                }
                else
                {
                    rangeInfo = "&gt;0.50";
                }
            }

            // ***** для остальных компонентов  *****
            else
            {
                // Sulfur-free bands fall as concentration rises: linear up to 0.1, then constant
                // steps up to 35.
                if (x < 0.005)
                {
                    rangeInfo = "&lt;0.005";
                }
                else if (x >= 0.005 && x <= 0.01)
                {
                    // Example: 0.005 gives 47 − 9.24 = 37.76.
                    result = 47 - 1848.0 * x;
                }
                else if (x > 0.01 && x <= 0.1)
                {
                    // Example: 0.05 gives 28 − 5.1 = 22.9.
                    result = 28 - 102.00 * x;
                }
                else if (x > 0.1 && x <= 0.5)
                {
                    result = 17.0;
                }
                else if (x > 0.5 && x <= 1)
                {
                    result = 14.0;
                }
                else if (x > 1 && x <= 2)
                {
                    result = 11.0;
                }
                else if (x > 2 && x <= 5)
                {
                    result = 10.0;
                }
                else if (x > 5 && x <= 10)
                {
                    result = 8.0;
                }
                else if (x > 10 && x <= 35)
                {
                    result = 7.0;
                }
                else
                {
                    rangeInfo = "&gt;35.0";
                }
                //результат  найденный по сертификату

            }
            return result;
        }

        /// <summary>
        /// Метод расчета абсолютной погрешности результатов определений w(Bi), % мол.
        /// в i-ой контролируемой точке ГС для значений w(Bi)
        /// </summary>
        /// <param name="name"></param>
        /// <param name="concentration"></param>
        /// <param name="rangeInfo"></param>
        /// <returns></returns>
        public double CalcWAbsoluteError(string name, double concentration, out string rangeInfo)
        {
            // The sulfur-free delta is a percent of the concentration and is converted at the end:
            // 0.3 gives a delta of 40, so 0.01 × 40 × 0.3 = 0.12.
            rangeInfo = "";
            bool isH2S;
            var hasSulfur = HasSulfur(name, out isH2S);
            // An out-of-range concentration gives a NaN delta, which becomes 0 here. The caller
            // then gets 0 with rangeInfo set, never NaN.
            var result = GetDelta(concentration, hasSulfur, out rangeInfo);
            if (double.IsNaN(result))
            {
                result = 0;
            }
            // для сероводорода - абсолютная ошибка
            if (hasSulfur)
            {
                // The sulfur delta is returned as is, e.g. 0.02 gives 0.0002 + 0.26 × 0.02 =
                // 0.0054.
                return result;
            }

            // пересчет в абсолютные единицы
            return 0.01 * result * concentration;
        }

        /// <summary>
        /// Метод расчета Коэффициент Sigma = Абсолюте СКО
        /// </summary>
        /// <param name="x"></param>
        /// <param name="hasSulfur"></param>
        /// <param name="rangeInfo"></param>
        /// <returns></returns>
        private static double GetSigma(double x, bool hasSulfur, out string rangeInfo)
        {
            // Uses the same band edges and the same NaN and rangeInfo handling as the limit table,
            // with smaller coefficients. The public limit method multiplies this value by 3.3 for
            // three determinations.
            rangeInfo = "";
            double result = double.NaN;
            // ***** для сероводорода и т.д. *****
            if (hasSulfur)
            {
                // сероводорода 
                if (x < 0.0002)
                {
                    rangeInfo = "&lt;0.0002";
                }
                else if (x >= 0.0002 && x <= 0.001)
                {
                    result = 0.000004 + 0.11 * x;
                }
                else if (x > 0.001 && x <= 0.005)
                {
                    result = 0.00002 + 0.09 * x;
                }
                else if (x > 0.005 && x <= 0.01)
                {
                    result = 0.0004 + 0.02 * x;
                }
                else if (x > 0.01 && x <= 0.05)
                {
                    // Example: 0.02 gives 0.00004 + 0.001 = 0.00104, so the three-determination
                    // limit is about 0.00343.
                    result = 0.00004 + 0.05 * x;
                }
                else if (x > 0.05 && x <= 0.5)
                {
                    result = 0.0007 + 0.04 * x;
                }
                else
                {
                    rangeInfo = "&gt;0.50";
                }
            }

            // ***** для остальных компонентов  *****
            else
            {
                if (x < 0.005)
                {
                    rangeInfo = "&lt;0.005";
                }
                else if (x >= 0.005 && x <= 0.01)
                {
                    // Example: 0.008 gives 17 − 5.336 = 11.664.
                    result = 17 - 667.0 * x;
                }
                else if (x > 0.01 && x <= 0.1)
                {
                    result = 10.0 - 37.00 * x;
                }
                else if (x > 0.1 && x <= 0.5)
                {
                    result = 6.0;
                }
                else if (x > 0.5 && x <= 1)
                {
                    result = 5.0;
                }
                else if (x > 1 && x <= 2)
                {
                    result = 4.0;
                }
                else if (x > 2 && x <= 5)
                {
                    result = 3.5;
                }
                else if (x > 5 && x <= 10)
                {
                    result = 3.0;
                }
                else if (x > 10 && x <= 35)
                {
                    result = 2.5;
                }
                else
                {
                    rangeInfo = "&gt;35.0";
                }
                //результат  найденный по сертификату
            }
            return result;
        }

        /// <summary>
        /// Returns the delta, with the same bands and the same NaN and rangeInfo handling as
        /// GetSigma. Its only caller is CalcWAbsoluteError, which treats the sulfur-free result as
        /// a percent.
        /// </summary>
        private static double GetDelta(double x, bool hasSulfur, out string rangeInfo)
        {
            rangeInfo = "";
            double result = double.NaN;
            // ***** для сероводорода и т.д. *****
            if (hasSulfur)
            {
                // сероводорода 
                if (x < 0.0002)
                {
                    rangeInfo = "&lt;0.0002";
                }
                else if (x >= 0.0002 && x <= 0.001)
                {
                    result = 0.00002 + 0.54 * x;
                }
                else if (x > 0.001 && x <= 0.005)
                {
                    result = 0.00012 + 0.44 * x;
                }
                else if (x > 0.005 && x <= 0.01)
                {
                    result = 0.0018 + 0.10 * x;
                }
                else if (x > 0.01 && x <= 0.05)
                {
                    result = 0.0002 + 0.26 * x;
                }
                else if (x > 0.05 && x <= 0.5)
                {
                    result = 0.0035 + 0.19 * x;
                }
                else
                {
                    rangeInfo = "&gt;0.50";
                }
            }

            // ***** для остальных компонентов  *****
            else
            {
                if (x < 0.005)
                    rangeInfo = "&lt;0.005";
                else if (x >= 0.005 && x <= 0.01)
                {
                    // Example: 0.005 gives 100 − 20 = 80 percent.
                    result = 100 - 4000.0 * x;
                }
                else if (x > 0.01 && x <= 0.1)
                {
                    // Example: 0.05 gives 62 − 11.1 = 50.9 percent.
                    result = 62.0 - 222.00 * x;
                }
                else if (x > 0.1 && x <= 0.5)
                {
                    result = 40.0;
                }
                else if (x > 0.5 && x <= 1)
                {
                    result = 32.0;
                }
                else if (x > 1 && x <= 2)
                {
                    result = 24.0;
                }
                else if (x > 2 && x <= 5)
                {
                    result = 20.0;
                }
                else if (x > 5 && x <= 10)
                {
                    result = 18.0;
                }
                else if (x > 10 && x <= 35)
                {
                    result = 14.0;
                }
                else
                {
                    rangeInfo = "&gt;35.0";
                }
                //результат  найденный по сертификату
            }

            return result;
        }

        /// <summary>
        /// Метод, определяющий есть ли сера в компоненте
        /// </summary>
        /// <param name="name"></param>
        /// <param name="isH2S"></param>
        /// <returns></returns>
        private bool HasSulfur(string name, out bool isH2S)
        {
            // Defaults to false, so it stays false for unknown and sulfur-free components.
            isH2S = false;
            DistComponent component;
            // A failed lookup leaves component null, which counts as sulfur-free instead of
            // throwing.
            _componentBySynonym.TryGetValue(name.ToSynonym(), out component);
            var hasSulfur = component != null && component.HasSulfur;
            if (hasSulfur)
            {
                var info = component.FormulaInfo;
                // other is true when any atom is neither H nor S, e.g. the O in COS.
                var other = info != null && info.Atoms.Any(a => a.Name != "H" && a.Name != "S");
                // isH2S needs formula info with exactly one S, two H and no other atom. A sulfur
                // component without formula info is not treated as H2S.
                isH2S = info != null && info.AtomCount("S") == 1 && info.AtomCount("H") == 2 && !other;
            }
            return hasSulfur;
        }

        #endregion
    }
}
