/*
 * Computes repeatability limits, acceptability ranges and absolute errors for condensate fractions
 * from expanded uncertainty. The uncertainty comes from two piecewise linear tables, one for mass
 * and one for molar concentration. CalcRepeatabilityLimit picks the table by calibration units and
 * looks up the component by synonym to apply a sulfur multiplier. The absolute error methods
 * always use the mass table for Wmass and the molar table for Xmol. The response factor decides
 * whether the gso term, gso²/3, is added in quadrature to the uncertainty.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Welnovel.Reference.Helpers;

    /// <summary>
    /// gost57851_3-2017
    /// 
    /// 10.3 Расширенная неопределенность
    /// </summary>
    public class Gost57851_3_2017_UgcExpandedUncertaintyCalculator : IExpandedUncertaintyCalculator, IRepeatabilityLimitCalculator, IAbsoluteErrorCalculator
    {
        private readonly DistillationCalibrationUnits _units;
        private readonly DistillationResponseFactor _factor;
        /// <summary>
        /// Enters only the Relative-factor formulas, added under the square root as gso²/3.
        /// </summary>
        private readonly double _gso;

        /// <summary>
        /// Maps every name of every component, reduced by ToSynonym, to that component.
        /// ToDictionary throws ArgumentException when two names reduce to the same synonym, so such
        /// duplicates make the constructor fail.
        /// </summary>
        private readonly Dictionary<string, DistComponent> _componentBySynonym;

        public Gost57851_3_2017_UgcExpandedUncertaintyCalculator(
            IEnumerable<DistComponent> components, DistillationResponseFactor factor, DistillationCalibrationUnits units, double gso)
        {
            _factor = factor;
            _units = units;
            _gso = gso;

            _componentBySynonym = components
                .SelectMany(c => c.Names, (component, synonymName) => new KeyValuePair<string, DistComponent>(synonymName.ToSynonym(), component))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// Расчёт предела повторяемости (приложение А 3.2, стр. 15)
        ///
        ///     Если расширенную неопределенность рассчитывают относительно массы определяемого компонента,
        ///     то предел повторяемости rC рассчитывают с округлением до второй значащей цифры по формуле
        /// 
        ///     rC = CiUi / 100,
        ///
        ///     где Сi – массовая доля компонента;
        ///         Ui – значение расширенной неопределенности;
        ///
        ///             Если расширенную неопределенность оценивают относительно мольной доли определяемого компонента,
        ///             то предел повторяемости rX рассчитывают с округлением до  второй значащей цифры по формулам:
        /// 
        ///             rХ = ХiUi / 100,                        (для ХГС);
        ///             rX = Х√(Ui2 + Gso2/3) / 100,              (для ГС).
        /// </summary>
        /// <param name="avgFraction">Данные по фракции</param>
        /// <returns>Предел повторяемости</returns>
        public double CalcRepeatabilityLimit(IAvgFraction avgFraction)
        {
            // Mass units select the mass table; any other units value selects the molar table.
            var calcExpandedUncertaintyFunc = (_units == DistillationCalibrationUnits.Mass)
                ? (Func<double, double>)CalcExpandedUncertaintyByMass
                : CalcExpandedUncertaintyByMolar;

            DistComponent component;
            // An unknown name leaves component null, and the code then treats it as a component
            // without sulfur.
            _componentBySynonym.TryGetValue(avgFraction.Name.ToSynonym(), out component);

            var conc = avgFraction.AverageConcentration;
            // Example for the Absolute factor with mass units and conc 5: U = 20 − 0.5·5 = 17.5,
            // so the limit is 5·17.5/100 = 0.875, or 1.05 for a sulfur component.
            if (_factor == DistillationResponseFactor.Absolute)
            {
                var s = (component != null && component.HasSulfur) ? 1.2 : 1;
                var uix = calcExpandedUncertaintyFunc(conc);
                return s * conc * uix / 100;
            }

            // Example for the Relative factor with molar units, conc 0.5 and gso 3: U = 30 −
            // 10·0.5 = 25 and the coefficient is 0.8, so 0.8·0.5·√(625 + 3)/100 ≈ 0.100. A
            // concentration outside the table gives NaN.
            var coef = (conc < 1) ? 0.8 : ((conc <= 10) ? 0.5 : 0.4);
            var cui = calcExpandedUncertaintyFunc(conc);
            return coef * conc * Math.Sqrt(System.Math.Pow(cui, 2) + Math.Pow(_gso, 2) / 3) / 100;
        }

        public double CalcAcceptability(IAvgFraction fraction)
        {
            // Starting from the extreme values lets the first concentration replace both bounds.
            // An empty fraction leaves them as they are, and their difference overflows, so the
            // method returns positive infinity.
            var maxAbsDiff = double.MinValue;
            var minAbsDiff = double.MaxValue;

            foreach (double concentration in fraction)
            {
                if (concentration > maxAbsDiff)
                {
                    maxAbsDiff = concentration;
                }

                if (concentration < minAbsDiff)
                {
                    minAbsDiff = concentration;
                }
            }

            // This is the spread of the repeated values: 1.2, 1.5 and 1.3 give 0.3.
            return Math.Abs(maxAbsDiff - minAbsDiff);
        }

        /// <summary>
        /// Uses the mass table whatever calibration units were passed to the constructor.
        /// </summary>
        public double CalcWAbsoluteError(IFraction fraction)
        {
            var conc = fraction.Wmass;
            var uncert = CalcExpandedUncertaintyByMass(conc);
            return CalcAbsoluteError(conc, uncert);
        }

        public double CalcXAbsoluteError(IFraction fraction)
        {
            var conc = fraction.Xmol;
            var uncert = CalcExpandedUncertaintyByMolar(conc);
            return CalcAbsoluteError(conc, uncert);
        }

        /// <summary>
        /// Branches on the response factor as CalcRepeatabilityLimit does, but with no sulfur
        /// multiplier and no concentration coefficient. For example, Absolute with conc 20 on the
        /// mass table gives 20·12/100 = 2.4.
        /// </summary>
        private double CalcAbsoluteError(double conc, double uncert)
        {
            double result;
            if (_factor == DistillationResponseFactor.Absolute)
            {
                result = conc * uncert / 100;
            }
            else
            {
                result = conc * Math.Sqrt(System.Math.Pow(uncert, 2) + System.Math.Pow(_gso, 2) / 3) / 100;
            }

            // A concentration outside the table range produces NaN, which is reported here as a
            // zero error.
            return double.IsNaN(result) ? 0 : result;
        }

        /// <summary>
        /// Таблица 10 — Значения расширенной неопределенности, приписанные ГСО УГС
        /// </summary>
        public virtual double CalcExpandedUncertaintyByMass(double x)
        {
            // 0.005%   0.100%
            if (x >= 0.005 && x <= 0.1)
            {
                return 30;
            }

            // 0.100%   1.000%
            if (x > 0.1 && x <= 1)
            {
                return 30 - 10 * x;
            }

            // 1.000%   10.000%
            if (x > 1 && x <= 10)
            {
                // For example, x = 4 gives 20 − 2 = 18 percent.
                return 20 - 0.5 * x;
            }

            // 10.000%  25.000%
            if (x > 10 && x <= 25)
            {
                return 18 - 0.3 * x;
            }

            // 25.000%  40.000%
            if (x > 25 && x <= 40)
            {
                return 15 - 0.2 * x;
            }

            // Values below 0.005 or above 40, and NaN, fall through every range check.
            return double.NaN;
        }

        /// <summary>
        /// Таблица 11 — Значения расширенной неопределенности, приписанные ГСО УГС
        /// </summary>
        public virtual double CalcExpandedUncertaintyByMolar(double x)
        {
            // 0.005%   0.100%
            if (x >= 0.005 && x <= 0.1)
            {
                return 30;
            }

            // 0.100%   1.000%
            if (x > 0.1 && x <= 1)
            {
                return 30 - 10 * x;
            }

            // 1.000%   10.000%
            if (x > 1 && x <= 10)
            {
                return 20 - 0.5 * x;
            }

            // 10.000%  25.000%
            if (x > 10 && x <= 25)
            {
                return 18 - 0.3 * x;
            }

            // 25.000%  50.000%
            if (x > 25 && x <= 50)
            {
                return 15 - 0.2 * x;
            }

            // Unlike the mass table, this one covers concentrations up to 50; values below 0.005,
            // above 50, or NaN fall through to here.
            return double.NaN;
        }
    }
}
