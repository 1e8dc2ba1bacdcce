/*
 * Supplies the repeatability limit, acceptability value and absolute errors for unstable gas
 * condensate fractions, using piecewise tables keyed by concentration. A synonym map links a
 * fraction name to a component so that sulfur-bearing components use their own bands, and names
 * not found fall back to the non-sulfur bands. CalcRepeatabilityLimit uses the limit table for two
 * measurements and 3.3 times the sigma table for three. CalcWAbsoluteError scales the delta table
 * by the mass fraction. Concentrations outside every band yield NaN from the tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class StoRaldeza55B_UgcExpandedUncertaintyCalculator : IExpandedUncertaintyCalculator, IRepeatabilityLimitCalculator, IAbsoluteErrorCalculator
    {
        private readonly Dictionary<string, DistComponent> _componentBySynonym;
        public StoRaldeza55B_UgcExpandedUncertaintyCalculator(IEnumerable<DistComponent> components)
        {
            // Every name of every component is normalised with ToSynonym and mapped to its
            // component. ToDictionary throws ArgumentException if two names normalise to the same
            // key.
            _componentBySynonym = components.SelectMany(c => c.Names, (component, synonymName) => new KeyValuePair<string, DistComponent>(synonymName.ToSynonym(), component)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        public double CalcRepeatabilityLimit(IAvgFraction fraction)
        {
            // TryGetValue leaves component null for unknown names, which are then treated as
            // non-sulfur.
            _componentBySynonym.TryGetValue(fraction.Name.ToSynonym(), out var component);
            var isSulfur = component != null && component.HasSulfur;
            double result;
            // Only two or three measurements are supported, and any other count gives NaN. For
            // example, a non-sulfur fraction averaging 0.05 gives 28 - 152*0.05 = 20.4 for two
            // measurements, and 3.3*(10 - 55*0.05) = 23.925 for three.
            switch (fraction.Count)
            {
                case 2:
                    result = CalcRepeatabilityLimit(fraction.AverageConcentration, isSulfur);
                    break;
                case 3:
                    result = 3.3 * GetSigma(fraction.AverageConcentration, isSulfur);
                    break;
                default:
                    result = double.NaN;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns the spread of the measurements as a percentage of their mean, since
        /// Count*range*100/sum equals range*100/(sum/Count). For example, 1.0 and 1.2 give
        /// 2*0.2*100/2.2 ≈ 18.18. A zero sum yields an infinity or NaN rather than an exception.
        /// </summary>
        public double CalcAcceptability(IAvgFraction fraction)
        {
            var maxConcentration = double.MinValue;
            var minConcentration = double.MaxValue;
            var concentrationsTotalSum = 0.0;
            foreach (var concentration in fraction)
            {
                if (concentration > maxConcentration)
                    maxConcentration = concentration;
                if (concentration < minConcentration)
                    minConcentration = concentration;
                concentrationsTotalSum += concentration;
            }
            var concentrationRange = Math.Abs(maxConcentration - minConcentration);
            var result = fraction.Count * concentrationRange * 100.0 / concentrationsTotalSum;
            return result;
        }

        /// <summary>
        /// Limit table by average concentration. Sulfur bands run from 0.0002 to 0.7 and other
        /// bands from 0.005 to 25. Each band includes its upper bound, and values outside all bands
        /// yield NaN. For example, sulfur x = 0.003 gives 47 - 1155*0.003 = 43.535.
        /// </summary>
        private static double CalcRepeatabilityLimit(double x, bool hasSulfur)
        {
            double res;
            if (hasSulfur)
            {
                if (x >= 0.0002 && x <= 0.005)
                    res = 47 - 1155 * x;
                else if (x > 0.005 && x <= 0.01)
                    res = 53 - 2216 * x;
                else if (x > 0.01 && x <= 0.05)
                    res = 32.5 - 208 * x;
                else if (x > 0.05 && x <= 0.1)
                    res = 28 - 111 * x;
                else if (x > 0.1 && x <= 0.7)
                    res = 17;
                else
                    res = double.NaN;
            }
            else
            {
                if (x >= 0.005 && x <= 0.01)
                    res = 47 - 1848 * x;
                else if (x > 0.01 && x <= 0.1)
                    res = 28 - 152 * x;
                else if (x > 0.1 && x <= 0.5)
                    res = 14;
                else if (x > 0.5 && x <= 1)
                    res = 12;
                else if (x > 1 && x <= 2)
                    res = 11;
                else if (x > 2 && x <= 5)
                    res = 9;
                else if (x > 5 && x <= 10)
                    res = 7;
                else if (x > 10 && x <= 25)
                    res = 5.5;
                else
                    res = double.NaN;
            }
            return res;
        }

        /// <summary>
        /// Рассчитать абсолютную ошибку массовой доли компонента
        /// </summary>
        /// <param name="fraction">Фракция расчета</param>
        /// <returns>Предельная абсолютная ошибка массовой доли компонента, %(масс)</returns>
        public double CalcWAbsoluteError(IFraction fraction)
        {
            // The component lookup and sulfur flag work as in CalcRepeatabilityLimit, but the band
            // is chosen by the fraction's own Wmass.
            _componentBySynonym.TryGetValue(fraction.Name.ToSynonym(), out var component);
            var isSulfur = component != null && component.HasSulfur;
            var deltaW = GetDelta(fraction.Wmass, isSulfur);
            // Delta is a percentage of the mass fraction. For example, a non-sulfur Wmass of 3
            // gives delta 20, so the error is 0.01*20*3 = 0.6.
            var result = 0.01 * deltaW * fraction.Wmass;
            // Out-of-band concentrations give NaN from GetDelta, and these are reported as zero
            // error.
            return double.IsNaN(result) ? 0.0 : result;
        }
        
        /// <summary>
        /// Рассчитать абсолютную ошибку мольной доли компонента
        /// </summary>
        /// <param name="fraction">Фракция расчета</param>
        /// <returns>Абсолютная ошибка мольной доли компонента, %(мол)</returns>
        public double CalcXAbsoluteError(IFraction fraction)
        {
            // The mole-fraction error is always zero here.
            return 0.0;            
        }

        /// <summary>
        /// Uses the same bands as the limit table and returns sigma for the three-measurement case.
        /// For example, non-sulfur x = 3 falls in (2, 5] and gives 3.
        /// </summary>
        private static double GetSigma(double x, bool hasSulfur)
        {
            double res;
            if (hasSulfur)
            {
                if (x >= 0.0002 && x <= 0.005)
                    res = 17 - 417 * x;
                else if (x > 0.005 && x <= 0.01)
                    res = 19 - 800 * x;
                else if (x > 0.01 && x <= 0.05)
                    res = 11.75 - 75 * x;
                else if (x > 0.05 && x <= 0.1)
                    res = 10 - 40 * x;
                else if (x > 0.1 && x <= 0.7)
                    res = 6;
                else
                    res = double.NaN;
            }
            else
            {
                if (x >= 0.005 && x <= 0.01)
                    res = 17 - 667 * x;
                else if (x > 0.01 && x <= 0.1)
                    res = 10 - 55 * x;
                else if (x > 0.1 && x <= 0.5)
                    res = 5;
                else if (x > 0.5 && x <= 1)
                    res = 4.5;
                else if (x > 1 && x <= 2)
                    res = 4;
                else if (x > 2 && x <= 5)
                    res = 3;
                else if (x > 5 && x <= 10)
                    res = 2.5;
                else if (x > 10 && x <= 25)
                    res = 2;
                else
                    res = double.NaN;
            }
            return res;
        }

        /// <summary>
        /// Relative delta in percent over the same bands. For example, non-sulfur x = 0.5 falls in
        /// (0.1, 0.5] and gives 30.
        /// </summary>
        private static double GetDelta(double x, bool hasSulfur)
        {
            double res;
            if (hasSulfur)
            {
                if (x >= 0.0002 && x <= 0.005)
                    res = 60.4 - 2083 * x;
                else if (x > 0.005 && x <= 0.01)
                    res = 65 - 3000 * x;
                else if (x > 0.01 && x <= 0.05)
                    res = 37.5 - 250 * x;
                else if (x > 0.05 && x <= 0.1)
                    res = 30 - 100 * x;
                else if (x > 0.1 && x <= 0.7)
                    res = 20;
                else
                    res = double.NaN;
            }
            else
            {
                if (x >= 0.005 && x <= 0.01)
                    res = 100 - 4000 * x;
                else if (x > 0.01 && x <= 0.1)
                    res = 63 - 333 * x;
                else if (x > 0.1 && x <= 0.5)
                    res = 30;
                else if (x > 0.5 && x <= 1)
                    res = 26;
                else if (x > 1 && x <= 2)
                    res = 24;
                else if (x > 2 && x <= 5)
                    res = 20;
                else if (x > 5 && x <= 10)
                    res = 16;
                else if (x > 10 && x <= 25)
                    res = 12;
                else
                    res = double.NaN;
            }
            return res;
        }
    }
}
