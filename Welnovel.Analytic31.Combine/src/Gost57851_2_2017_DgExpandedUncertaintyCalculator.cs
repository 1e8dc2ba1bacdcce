/*
 * Assigns each fraction name an uncertainty category, then evaluates a piecewise-linear
 * expanded-uncertainty formula for that category at a concentration. The repeatability limit and
 * the mole and mass absolute errors are all derived from that value. The constructor indexes the
 * supplied components by each name passed through ToSynonym. GetDgType checks a per-instance cache
 * first and calls DetectDgType only for names it has not seen, so detection runs once per distinct
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost57851_2_2017_DgExpandedUncertaintyCalculator : IExpandedUncertaintyCalculator, IRepeatabilityLimitCalculator, IAbsoluteErrorCalculator
    {
        /// <summary>
        /// Maps every ToSynonym-converted name of every component to that component. It is filled
        /// in the constructor and only read afterwards.
        /// </summary>
        private readonly Dictionary<string, DistComponent> _componentBySynonym;
        /// <summary>
        /// Caches detected categories keyed by the fraction name exactly as received, not by its
        /// ToSynonym form, so spelling variants get separate entries.
        /// </summary>
        private readonly Dictionary<string, Gost57851_2DgFractionExpandedUncertaintyType> _typeBySynonym;

        public Gost57851_2_2017_DgExpandedUncertaintyCalculator(IEnumerable<DistComponent> components)
        {
            // ToDictionary throws ArgumentException if two names, from one component or from
            // different ones, produce the same synonym key.
            _componentBySynonym = components
                .SelectMany(c => c.Names, (component, synonymName) => new KeyValuePair<string, DistComponent>(synonymName.ToSynonym(), component))
                .ToDictionary(kvp => kvp.Key,kvp => kvp.Value);

            _typeBySynonym = new Dictionary<string, Gost57851_2DgFractionExpandedUncertaintyType>();
        }

        public double CalcRepeatabilityLimit(IAvgFraction fraction)
        {
            var type = GetDgType(fraction.Name);
            // NaN from an out-of-range concentration passes through unchanged here, unlike in the
            // two absolute-error methods. Example: Component at 2 gives 0.15, so the limit is 1.2
            // × 0.15 = 0.18.
            var value = 1.2 * CalcExpandedUncertainty(fraction.AverageConcentration, type);
            return value;
        }

        /// <summary>
        /// Returns the spread between the largest and smallest value the fraction enumerates; for
        /// 1.2, 1.5, 1.3 it gives 0.3.
        /// </summary>
        public double CalcAcceptability(IAvgFraction fraction)
        {
            var maxValue = double.MinValue;
            var minValue = double.MaxValue;
            foreach (var value in fraction)
            {
                if (value > maxValue)
                {
                    maxValue = value;
                }
                if (value < minValue)
                {
                    minValue = value;
                }
            }

            return Math.Abs(maxValue - minValue);
        }

        public double CalcWAbsoluteError(IFraction fraction)
        {
            var type = GetDgType(fraction.Name);
            // Applies the relative uncertainty at Xmol to Wmass. Example: Component, Xmol 2, Wmass
            // 3 gives 3 × 0.15 / 2 = 0.225. An Xmol of 0 yields NaN, which the check below turns
            // into 0.
            var result = fraction.Wmass * CalcExpandedUncertainty(fraction.Xmol, type) / fraction.Xmol;

            if (double.IsNaN(result))
            {
                result = 0;
            }
            
            return result;
        }

        public double CalcXAbsoluteError(IFraction fraction)
        {
            var type = GetDgType(fraction.Name);
            var result = CalcExpandedUncertainty(fraction.Xmol, type);

            if (double.IsNaN(result))
            {
                result = 0;
            }

            return result;
        }


        /// <summary>
        /// Each band includes its upper bound, and only the lowest band of a category includes its
        /// lower bound. Values outside all bands give NaN, Undefined always gives 0, and any enum
        /// value not listed throws.
        /// </summary>
        public double CalcExpandedUncertainty(double x, Gost57851_2DgFractionExpandedUncertaintyType type)
        {
            double result;
            switch (type)
            {
                case Gost57851_2DgFractionExpandedUncertaintyType.Component:
                    if (x >= 0.005 && x <= 0.01)
                    {
                        // Example: x = 0.01 stays in this band, giving 0.1 × 0.01 + 0.001 = 0.002.
                        result = (0.1*x) + 0.001;
                    }
                    else if (x > 0.01 && x <= 0.1)
                    {
                        result = (0.15*x) + 0.0005;
                    }
                    else if (x > 0.1 && x <= 1)
                    {
                        result = (0.11*x) + 0.005;
                    }
                    else if (x > 1 && x <= 30)
                    {
                        result = (0.04*x) + 0.07;
                    }
                    else if (x > 30 && x <= 95)
                    {
                        result = (0.016*x) + 0.7;
                    }
                    else
                    {
                        result = double.NaN;
                    }
                    break;
                case Gost57851_2DgFractionExpandedUncertaintyType.C6Plus:
                    if (x >= 0.005 && x <= 1.5)
                    {
                        // Example: x = 1 gives 0.15 + 0.0007 = 0.1507.
                        result = (0.15*x) + 0.0007;
                    }
                    else
                    {
                        result = double.NaN;
                    }
                    break;
                case Gost57851_2DgFractionExpandedUncertaintyType.Sulphide:
                    if (x >= 0.001 && x <= 0.01)
                    {
                        result = (0.15*x) + 0.00001;
                    }
                    else if (x > 0.01 && x <= 1)
                    {
                        result = (0.08*x) + 0.0007;
                    }
                    else if (x > 1 && x <= 10)
                    {
                        // Example: x = 5 gives 0.25 + 0.03 = 0.28.
                        result = (0.05*x) + 0.03;
                    }
                    else if (x > 10 && x <= 70)
                    {
                        result = (0.03*x) + 0.25;
                    }
                    else
                    {
                        result = double.NaN;
                    }
                    break;
                case Gost57851_2DgFractionExpandedUncertaintyType.Methanol:
                    if (x >= 0.005 && x <= 0.01)
                    {
                        result = (0.19*x) + 0.0001;
                    }
                    else if (x > 0.01 && x <= 1.5)
                    {
                        result = (0.15*x) + 0.0005;
                    }
                    else
                    {
                        result = double.NaN;
                    }
                    break;
                case Gost57851_2DgFractionExpandedUncertaintyType.Undefined:
                    result = 0;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }

            return result;
        }

        public Gost57851_2DgFractionExpandedUncertaintyType GetDgType(string fractionName)
        {
            Gost57851_2DgFractionExpandedUncertaintyType result;
            if (!_typeBySynonym.TryGetValue(fractionName, out result))
            {
                result = DetectDgType(fractionName);
                _typeBySynonym.Add(fractionName, result);
            }

            return result;
        }

        /// <summary>
        /// Checks run in a fixed order, and a name matching several rules gets the first one:
        /// asterisked Cn name, unknown name, sulfur, methanol, hydrocarbon, then carbon dioxide or
        /// nitrogen.
        /// </summary>
        private Gost57851_2DgFractionExpandedUncertaintyType DetectDgType(string fractionName)
        {
            int formula;
            bool isAsterisk;
            // An asterisked Cn name is classified before any component lookup, so it wins even
            // when a component shares that synonym.
            if (DistillationCommonFunctions.TryParseCnName(fractionName, out formula, out isAsterisk) && isAsterisk)
            {
                return Gost57851_2DgFractionExpandedUncertaintyType.C6Plus;
            }

            DistComponent component;
            _componentBySynonym.TryGetValue(fractionName.ToSynonym(), out component);
            // Names not found among the components default to Component rather than Undefined.
            if (component == null)
            {
                return Gost57851_2DgFractionExpandedUncertaintyType.Component;
            }

            if (component.HasSulfur)
            {
                return Gost57851_2DgFractionExpandedUncertaintyType.Sulphide;
            }
            if (component.IsMethanol)
            {
                return Gost57851_2DgFractionExpandedUncertaintyType.Methanol;
            }
            if (component.IsHydrocarbon)
            {
                // Hydrocarbons with more than ten carbons use the C6Plus bands; those with ten or
                // fewer use the Component bands.
                if (component.FormulaCn > 10)
                {
                    return Gost57851_2DgFractionExpandedUncertaintyType.C6Plus;
                }
                return Gost57851_2DgFractionExpandedUncertaintyType.Component;
            }
            if (component.IsCarbonDioxide || component.IsNitrogen)
            {
                return Gost57851_2DgFractionExpandedUncertaintyType.Component;
            }

            // Undefined makes CalcExpandedUncertainty return 0, so such fractions report zero
            // error.
            return Gost57851_2DgFractionExpandedUncertaintyType.Undefined;
        }
    }
}
