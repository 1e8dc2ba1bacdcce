/*
 * Computes repeatability limits, replicate spread and absolute errors for condensate fractions. It
 * uses piecewise-linear tables of relative expanded uncertainty in percent. The response factor
 * and calibration units given to the constructor pick which table applies. A synonym lookup of
 * each fraction name in the component list decides whether the sulfur coefficient is used.
 * Concentrations outside the tables give NaN, which the absolute-error methods turn into 0 and the
 * repeatability limit passes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Rules for the degassed-condensate phase. Here the expanded uncertainty is relative, in
    /// percent of the concentration, and depends on the response factor and calibration units.
    /// </summary>
    public class Gost57851_2_2017_DcExpandedUncertaintyCalculator : IExpandedUncertaintyCalculator, IRepeatabilityLimitCalculator, IAbsoluteErrorCalculator
    {
        /// <summary>
        /// _units picks the table for the repeatability limit, while _factor picks the table for
        /// molar errors and the sulfur coefficient.
        /// </summary>
        private readonly DistillationCalibrationUnits _units;
        private readonly DistillationResponseFactor _factor;
        private readonly Dictionary<string, DistComponent> _componentBySynonym;
        
        public Gost57851_2_2017_DcExpandedUncertaintyCalculator(IEnumerable<DistComponent> components, 
            DistillationResponseFactor factor, DistillationCalibrationUnits units)
        {
            _factor = factor;
            _units = units;
            // Each name of every component is keyed in synonym form, and ToDictionary throws if
            // two names reduce to the same synonym.
            _componentBySynonym = components
                .SelectMany(c => c.Names, (component, synonymName) => new KeyValuePair<string, DistComponent>(synonymName.ToSynonym(), component))
                .ToDictionary(kvp => kvp.Key,kvp => kvp.Value);
        }

        public double CalcRepeatabilityLimit(IAvgFraction avgFraction)
        {
            // The uncertainty table follows the calibration units of the measurement.
            Func<double, double> getExpandedUncertainty = _units == DistillationCalibrationUnits.Mass
                ? new Func<double, double>(CalcExpandedUncertaintyByMass)
                : new Func<double, double>(CalcExpandedUncertaintyByMolar);

            DistComponent component;
            // TryGetValue leaves component null for an unknown name, and a null component counts
            // as non-sulfur.
            _componentBySynonym.TryGetValue(avgFraction.Name.ToSynonym(), out component);
            // The coefficient is 1.2 for absolute response factors, and for sulfur compounds under
            // relative factors; it is 0.8 otherwise.
            double r = _factor == DistillationResponseFactor.Absolute || (_factor == DistillationResponseFactor.Relative && component != null && component.HasSulfur) 
                ? 1.2
                : 0.8;
            // A NaN from an out-of-range concentration carries through into the returned limit.
            double u = getExpandedUncertainty(avgFraction.AverageConcentration);

            // Relative percent is converted to absolute. For example, relative molar at x = 5
            // gives U = 24 - 0.4*5 = 22%, and 0.8*5*22/100 = 0.88.
            double value = r * avgFraction.AverageConcentration * u/100;
            return value;
        }

        /// <summary>
        /// Returns the spread between the largest and smallest replicate; a single value gives 0.
        /// On an empty fraction the start values remain, MinValue minus MaxValue overflows, and the
        /// result is positive infinity.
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
            // The mass error always uses the relative table, whatever the response factor.
            var result = fraction.Wmass * CalcExpandedUncertaintyByMass(fraction.Wmass) / 100;
            // The table gives NaN for out-of-range concentrations, such as Wmass = 50, which lies
            // above 40; that case is reported as 0.
            if (double.IsNaN(result))
            {
                result = 0;
            }

            return result;
        }

        public double CalcXAbsoluteError(IFraction fraction)
        {
            // The relative percent is applied to the molar fraction. With an absolute factor at x
            // = 0.5, the result is 0.5*25.5/100 = 0.1275.
            var result = fraction.Xmol * CalcExpandedUncertaintyByMolar(fraction.Xmol) / 100;

            if (double.IsNaN(result))
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Mass units share the relative molar table. The method is virtual, so a subclass can
        /// supply its own mass table.
        /// </summary>
        public virtual double CalcExpandedUncertaintyByMass(double x)
        {
            return CalcExpandedUncertaintyByRelMolar(x);
        }

        public virtual double CalcExpandedUncertaintyByMolar(double x)
        {
            // Any factor other than Absolute uses the relative table.
            if (_factor != DistillationResponseFactor.Absolute)
            {
                return CalcExpandedUncertaintyByRelMolar(x);
            }
            return CalcExpandedUncertaintyByAbsMolar(x);
        }

        private static double CalcExpandedUncertaintyByAbsMolar(double x)
        {
            double result;
            // Example: at x = 0.5, U = 30 - 9*0.5 = 25.5%. Values outside 0.001..40 give NaN.
            if (x >= 0.001 && x <= 0.1)
            {
                result = 30;
            }
            else if (x > 0.1 && x <= 1)
            {
                result = 30 - (9*x);
            }
            else if (x > 1 && x <= 10)
            {
                result = 21 - (0.5*x);
            }
            else if (x > 10 && x <= 25)
            {
                result = 19 - (0.3*x);
            }
            else if (x > 25 && x <= 40)
            {
                result = 16 - (0.2*x);
            }
            else
            {
                result = double.NaN;
            }

            return result;
        }

        /// <summary>
        /// The bands follow the absolute table's layout. The first band is closed at both ends and
        /// later ones only at the top, so x = 0 or x above 40 gives NaN.
        /// </summary>
        private static double CalcExpandedUncertaintyByRelMolar(double x)
        {
            double result;
            // Example: at x = 0.5, U = 33 - 4.5 = 28.5%.
            if (x >= 0.001 && x <= 0.1)
            {
                result = 33;
            }
            else if (x > 0.1 && x <= 1)
            {
                result = 33 - (9*x);
            }
            else if (x > 1 && x <= 10)
            {
                result = 24 - (0.4*x);
            }
            else if (x > 10 && x <= 25)
            {
                result = 22 - (0.2*x);
            }
            else if (x > 25 && x <= 40)
            {
                result = 19 - (0.1 * x);
            }
            else
            {
                result = double.NaN;
            }

            return result;
        }
    }
}
