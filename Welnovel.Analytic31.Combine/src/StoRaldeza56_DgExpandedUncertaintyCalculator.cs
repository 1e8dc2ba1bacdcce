/*
 * Uses the same synonym lookup and sulfur check as the Dc calculator, but splits sulfur components
 * into H2S and other sulfur compounds. Each of these has its own table, as do sulfur-free
 * components. The concentration read depends on that class: ConcMass2 or ConcMass for non-H2S
 * sulfur compounds, Conc2 or Conc otherwise. CalcWAbsoluteError covers only sulfur compounds and
 * CalcXAbsoluteError covers only H2S and sulfur-free components; each returns 0 outside its scope
 * or range. GetSigma and GetDelta are public static, so callers can use them with their own flags
 * and no instance.
 */
using System;
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Reference.Helpers;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Расчет характеристик точности для Дг.
    /// </summary>
    public class StoRaldeza56_DgExpandedUncertaintyCalculator
    {
        /// <summary>
        /// Keys are names normalized by ToSynonym, mapped to their component.
        /// </summary>
        private readonly Dictionary<string, DistComponent> _componentBySynonym;

        public StoRaldeza56_DgExpandedUncertaintyCalculator(IEnumerable<DistComponent> components)
        {
            // Every entry in Names becomes a key. ToDictionary throws ArgumentException if two
            // names normalize to the same key.
            _componentBySynonym = components
                .SelectMany(c => c.Names, (component, synonymName) => new KeyValuePair<string, DistComponent>(synonymName.ToSynonym(), component))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// Метод расчета предела повторяемости
        /// </summary>
        /// <param name="component"></param>
        /// <param name="count"></param>
        /// <param name="rangeInfo"></param>
        /// <returns></returns>
        public double CalcRepeatabilityLimit(StoRaldeza56_Component component, int count, out string rangeInfo)
        {
            rangeInfo = "";
            bool isH2S;
            // This classification decides both which concentration is read and which table is
            // used.
            var hasSulfur = HasSulfur(component.Name, out isH2S);
            // Non-H2S sulfur compounds are judged on ConcMass2; H2S and sulfur-free components use
            // Conc2. Both tables below are read with whichever value is chosen here.
            var concentration = hasSulfur && !isH2S
                ? component.ConcMass2.Value
                : component.Conc2;

            double result;

            switch (count)
            {
                // With two determinations the limit is read directly, e.g. H2S at 1.0 gives 0.01 +
                // 0.03 = 0.04.
                case 2:
                    result = CalcRepeatabilityLimit(concentration, hasSulfur, isH2S, out rangeInfo);
                    break;
                // With three determinations the limit is 3.3 × sigma, e.g. H2S at 10 has sigma
                // 0.025 + 0.05 = 0.075, giving 0.2475.
                case 3:
                    result = 3.3 * GetSigma(concentration, hasSulfur, isH2S, out rangeInfo);
                    break;
                // Any other count gives NaN and leaves rangeInfo empty.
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
            bool isH2S;
            var hasSulfur = HasSulfur(name, out isH2S);

            // Chooses the source the same way as the limit method, but reads ConcMass and Conc
            // rather than the values ending in 2.
            var getConcMass = hasSulfur && !isH2S;
            // values is a deferred query, so Max, Count, Min and Sum below each enumerate
            // components again.
            var values = components.Select(c => getConcMass ? c.ConcMass : c.Conc);
            var max = values.Max();
            // When there are fewer values than count, min is taken as 0 and the spread equals the
            // maximum: count 3 with values 0.4 and 0.5 gives abs 0.5.
            var min = values.Count() < count ? 0 : values.Min();
            var abs = Math.Abs(max - min);

            // для серы - абсолютная ошибка
            if (hasSulfur)
            {
                // All sulfur compounds, H2S included, get the absolute spread. count affects it
                // only through the min rule above.
                return abs;
            }
            // для всех остальных - относительная ошибка
            var sum = values.Sum();
            // Sulfur-free components get the spread relative to the mean, in percent, when count
            // matches the number of values: 10.0 and 10.2 with count 2 give 2 × 0.2 × 100 / 20.2 ≈
            // 1.98.
            return count * abs * 100 / sum;
        }

        #region Private Methods

        /// <summary>
        /// Метод расчета предела повторяемости
        /// </summary>
        /// <param name="x"></param>
        /// <param name="hasSulfur"></param>
        /// <param name="isH2S"></param>
        /// <param name="rangeInfo"></param>
        /// <returns></returns>
        private static double CalcRepeatabilityLimit(double x, bool hasSulfur, bool isH2S, out string rangeInfo)
        {
            // Picks one of three tables: H2S, other sulfur compounds, or sulfur-free. Upper bounds
            // are inclusive, and out-of-range or NaN input leaves NaN with rangeInfo set.
            var result = double.NaN;
            rangeInfo = "";
            if (hasSulfur)
            {
                // для H2S
                if (isH2S)
                {
                    // The H2S table runs from 0.01 to 70, far wider than the table for other
                    // sulfur compounds.
                    if (x < 0.01)
                    {
                        rangeInfo = "&lt;0.01";
                    }
                    else if (x >= 0.01 && x <= 0.1)
                    {
                        // Example: 0.05 gives 0.0008 + 0.004 = 0.0048.
                        result = 0.0008 + 0.08 * x;
                    }
                    else if (x > 0.1 && x <= 0.5)
                    {
                        result = 0.005 + 0.05 * x;
                    }
                    else if (x > 0.5 && x <= 2.5)
                    {
                        result = 0.01 + 0.03 * x;
                    }
                    else if (x > 2.5 && x <= 5)
                    {
                        result = 0.05 + 0.02 * x;
                    }
                    else if (x > 5 && x <= 20)
                    {
                        result = 0.07 + 0.014 * x;
                    }
                    else if (x > 20 && x <= 70)
                    {
                        result = 0.14 + 0.01 * x;
                    }
                    else
                    {
                        rangeInfo = "&gt;70.0";
                    }
                }
                // для COS, HgS и так далее
                else
                {
                    if (x < 0.0002)
                    {
                        rangeInfo = "&lt;0.0002";
                    }
                    else if (x >= 0.0002 && x <= 0.001)
                    {
                        result = 0.000025 + 0.36 * x;
                    }
                    else if (x > 0.001 && x <= 0.005)
                    {
                        result = 0.0002 + 0.17 * x;
                    }
                    else if (x > 0.005 && x <= 0.01)
                    {
                        result = 0.0006 + 0.11 * x;
                    }
                    else if (x > 0.01 && x <= 0.05)
                    {
                        // Example: 0.02 gives 0.0003 + 0.0028 = 0.0031.
                        result = 0.0003 + 0.14 * x;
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
            }

            // для всех остальных
            else
            {
                // Sulfur-free bands are linear up to 0.1, then step down as concentration rises,
                // up to 50.
                if (x < 0.01)
                {
                    rangeInfo = "&lt;0.01";
                }
                else if (x >= 0.01 && x <= 0.1)
                {
                    // Example: 0.05 gives 19 − 5.1 = 13.9.
                    result = 19 - 102 * x;
                }
                else if (x > 0.1 && x <= 0.5)
                {
                    result = 8;
                }
                else if (x > 0.5 && x <= 2.5)
                {
                    result = 5.5;
                }
                else if (x > 2.5 && x <= 5)
                {
                    result = 4;
                }
                else if (x > 5 && x <= 20)
                {
                    result = 3.5;
                }
                else if (x > 20 && x <= 50)
                {
                    result = 3;
                }
                else
                {
                    rangeInfo = "&gt;50.0";
                }
            }
            //найденные по сертификату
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
            rangeInfo = "";
            bool isH2S;
            var hasSulfur = HasSulfur(name, out isH2S);
            // Only sulfur compounds get an error here. Sulfur-free components get 0 with rangeInfo
            // empty.
            if (!hasSulfur)
            {
                return 0;
            }

            // isH2S is passed as false, so H2S is also read from the other-sulfur table, which
            // ends at 0.50. For example, 0.003 gives 0.0004 + 0.0009 = 0.0013.
            var result = GetDelta(concentration, hasSulfur, false, out rangeInfo);
            if (!double.IsNaN(result))
            {
                return result;
            }

            // An out-of-range concentration returns 0, and rangeInfo carries the violated bound.
            return 0;
        }

        /// <summary>
        /// Метод расчета абсолютной расширенной неопределенности (U, k=2) для значений w(Bi), 
        /// w(Bi, %)+/-U(w), k=2, Р=0,95 для СО из кусочно-линейной зависимости U=f(w)
        /// </summary>
        /// <param name="name"></param>
        /// <param name="concentration"></param>
        /// <param name="rangeInfo"></param>
        /// <returns></returns>
        public double CalcXAbsoluteError(string name, double concentration, out string rangeInfo)
        {
            rangeInfo = "";
            bool isH2S;
            var hasSulfur = HasSulfur(name, out isH2S);
            // ограничение на область применения про поверке
            if (hasSulfur && !isH2S)
            {
                // Non-H2S sulfur compounds are outside this method's scope and get 0 with
                // rangeInfo empty.
                return 0;
            }

            // дельта
            var delta = GetDelta(concentration, hasSulfur, isH2S, out rangeInfo);
            // An out-of-range delta counts as 0, so the result is 0 with rangeInfo set.
            if (double.IsNaN(delta))
            {
                delta = 0;
            }

            // At this point isH2S false means sulfur-free, and that delta is a percent: 1.0 gives
            // 12, so 0.01 × 12 × 1.0 = 0.12. H2S skips this branch and its delta is returned as
            // is, e.g. 1.0 gives 0.025 + 0.07 = 0.095.
            if (!isH2S)
            {
                // пересчет относительной расширенной неопределенности в абсолютную
                return 0.01 * delta * concentration;
            }

            // абсолютная расширенная неопределенность
            return delta;
        }

        /// <summary>
        /// Метод расчета Коэффициент Sigma = Абсолюте СКО
        /// </summary>
        /// <param name="x"></param>
        /// <param name="hasSulfur"></param>
        /// <param name="isH2S"></param>
        /// <param name="rangeInfo"></param>
        /// <returns></returns>
        public static double GetSigma(double x, bool hasSulfur, bool isH2S, out string rangeInfo)
        {
            // Public and static, so any caller can pass its own flags. isH2S is ignored when
            // hasSulfur is false. The band edges match the limit table.
            rangeInfo = "";
            var result = double.NaN;
            if (hasSulfur)
            {
                // для H2S
                if (isH2S)
                {
                    if (x < 0.01)
                    {
                        rangeInfo = "&lt;0.01";
                    }
                    else if (x >= 0.01 && x <= 0.1)
                    {
                        // Example: 0.05 gives 0.0003 + 0.0015 = 0.0018.
                        result = 0.0003 + 0.03 * x;
                    }
                    else if (x > 0.1 && x <= 0.5)
                    {
                        result = 0.0017 + 0.017 * x;
                    }
                    else if (x > 0.5 && x <= 2.5)
                    {
                        result = 0.004 + 0.012 * x;
                    }
                    else if (x > 2.5 && x <= 5)
                    {
                        result = 0.017 + 0.007 * x;
                    }
                    else if (x > 5 && x <= 20)
                    {
                        result = 0.025 + 0.005 * x;
                    }
                    else if (x > 20 && x <= 70)
                    {
                        result = 0.05 + 0.004 * x;
                    }
                    else
                    {
                        rangeInfo = "&gt;70.0";
                    }
                }
                // для COS, HgS и так далее
                else
                {
                    if (x < 0.0002)
                    {
                        rangeInfo = "&lt;0.0002";
                    }
                    else if (x >= 0.0002 && x <= 0.001)
                    {
                        result = 0.000009 + 0.13 * x;
                    }
                    else if (x > 0.001 && x <= 0.005)
                    {
                        result = 0.00008 + 0.06 * x;
                    }
                    else if (x > 0.005 && x <= 0.01)
                    {
                        result = 0.0002 + 0.04 * x;
                    }
                    else if (x > 0.01 && x <= 0.05)
                    {
                        result = 0.0001 + 0.05 * x;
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
            }

            // для всех остальных компонентов
            else
            {
                // Example: 0.05 gives 7 − 1.85 = 5.15.
                if (x < 0.01)
                {
                    rangeInfo = "&lt;0.01";
                }
                else if (x >= 0.01 && x <= 0.1)
                {
                    result = 7 - 37 * x;
                }
                else if (x > 0.1 && x <= 0.5)
                {
                    result = 3;
                }
                else if (x > 0.5 && x <= 2.5)
                {
                    result = 2;
                }
                else if (x > 2.5 && x <= 5)
                {
                    result = 1.5;
                }
                else if (x > 5 && x <= 20)
                {
                    result = 1.3;
                }
                else if (x > 20 && x <= 50)
                {
                    result = 1;
                }
                else
                {
                    rangeInfo = "&gt;50.0";
                }
            }


            return result; //найденные по сертификату
        }

        /// <summary>
        /// Метод расчета дельты
        /// </summary>
        /// <param name="x"></param>
        /// <param name="hasSulfur"></param>
        /// <param name="isH2S"></param>
        /// <param name="rangeInfo"></param>
        /// <returns></returns>
        public static double GetDelta(double x, bool hasSulfur, bool isH2S, out string rangeInfo)
        {
            // Public static, like GetSigma. The result is absolute for sulfur compounds and a
            // percent for sulfur-free components, and both callers in this class turn NaN into 0.
            rangeInfo = "";
            var result = double.NaN;
            if (hasSulfur)
            {
                // для H2S
                if (isH2S)
                {
                    if (x < 0.01)
                    {
                        rangeInfo = "&lt;0.01";
                    }
                    else if (x >= 0.01 && x <= 0.1)
                    {
                        // Example: 0.05 gives 0.002 + 0.009 = 0.011.
                        result = 0.002 + 0.18 * x;
                    }
                    else if (x > 0.1 && x <= 0.5)
                    {
                        result = 0.01 + 0.1 * x;
                    }
                    else if (x > 0.5 && x <= 2.5)
                    {
                        result = 0.025 + 0.07 * x;
                    }
                    else if (x > 2.5 && x <= 5)
                    {
                        result = 0.1 + 0.04 * x;
                    }
                    else if (x > 5 && x <= 20)
                    {
                        result = 0.15 + 0.03 * x;
                    }
                    else if (x > 20 && x <= 70)
                    {
                        result = 0.3 + 0.025 * x;
                    }
                    else
                    {
                        rangeInfo = "&gt;70.0";
                    }
                }
                // для COS, HgS и так далее
                else
                {
                    if (x < 0.0002)
                    {
                        rangeInfo = "&lt;0.0002";
                    }
                    else if (x >= 0.0002 && x <= 0.001)
                    {
                        result = 0.00004 + 0.64 * x;
                    }
                    else if (x > 0.001 && x <= 0.005)
                    {
                        result = 0.0004 + 0.3 * x;
                    }
                    else if (x > 0.005 && x <= 0.01)
                    {
                        result = 0.0008 + 0.22 * x;
                    }
                    else if (x > 0.01 && x <= 0.05)
                    {
                        result = 0.0007 + 0.23 * x;
                    }
                    else if (x > 0.05 && x <= 0.5)
                    {
                        result = 0.0035 + 0.18 * x;
                    }
                    else
                    {
                        rangeInfo = "&gt;0.50";
                    }
                }
            }

            // для всех остальных
            else
            {
                if (x < 0.01)
                {
                    rangeInfo = "&lt;0.01";
                }
                else if (x >= 0.01 && x <= 0.1)
                {
                    // Example: 0.05 gives 42 − 11.1 = 30.9 percent.
                    result = 42 - 222 * x;
                }
                else if (x > 0.1 && x <= 0.5)
                {
                    result = 20;
                }
                else if (x > 0.5 && x <= 2.5)
                {
                    result = 12;
                }
                else if (x > 2.5 && x <= 5)
                {
                    result = 10;
                }
                else if (x > 5 && x <= 20)
                {
                    result = 8;
                }
                else if (x > 20 && x <= 50)
                {
                    result = 5;
                }
                else
                {
                    rangeInfo = "&gt;50.0";
                }
            }

            return result; //найденные по сертификату
        }

        /// <summary>
        /// Метод, определяющий есть ли сера в компоненте
        /// </summary>
        /// <param name="name"></param>
        /// <param name="isH2S"></param>
        /// <returns></returns>
        private bool HasSulfur(string name, out bool isH2S)
        {
            // Matches the Dc calculator's check: unknown names count as sulfur-free, and isH2S
            // stays false.
            isH2S = false;
            DistComponent component;
            _componentBySynonym.TryGetValue(name.ToSynonym(), out component);
            var hasSulfur = component != null && component.HasSulfur;
            if (hasSulfur)
            {
                var info = component.FormulaInfo;
                var other = info != null && info.Atoms.Any(a => a.Name != "H" && a.Name != "S");
                // isH2S needs formula info with one S, two H and no other atom, so COS fails on
                // its O.
                isH2S = info != null && info.AtomCount("S") == 1 && info.AtomCount("H") == 2 && !other;
            }
            return hasSulfur;
        }

        #endregion
    }
}
