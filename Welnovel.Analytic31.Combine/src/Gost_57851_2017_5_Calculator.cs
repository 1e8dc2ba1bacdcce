/*
 * Three calculators turn a measured concentration into tabulated error and precision values using
 * ordered bands, where each band is either a constant or a linear function of the concentration;
 * outside the covered range they return NaN. The Dg calculator works from mole fractions and
 * reports no mass-fraction error, while the Dc calculator works from mass fractions and reports no
 * mole-fraction error. Both also give a repeatability limit chosen by the number of parallel
 * results, and an acceptability figure for the spread of those results. The Ugc calculator gives
 * only a mass-fraction error and accepts only AverageCompositionFraction inputs. Every absolute
 * error turns NaN into zero.
 */
using System;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class StoRaldeza55A_DgExpandedUncertaintyCalculator : IExpandedUncertaintyCalculator, IRepeatabilityLimitCalculator, IAbsoluteErrorCalculator
    {
        public double CalcRepeatabilityLimit(IAvgFraction fraction)
        {
            // With two results the limit comes from the banded table below; with three it is 3.3
            // times the banded sigma, e.g. an average of 0.05 gives sigma 7 - 37*0.05 = 5.15 and a
            // limit of about 17.0; any other count gives NaN.
            switch (fraction.Count)
            {
                case 2:
                    return CalcRepeatabilityLimit(fraction.AverageConcentration);
                case 3:
                    return 3.3 * GetSigma(fraction.AverageConcentration);
                default:
                    return Double.NaN;
            }
        }

        public double CalcAcceptability(IAvgFraction fraction)
        {
            var max = double.MinValue;
            var min = double.MaxValue;
            var sum = 0.0;
            // One pass collects the range and the sum, and the result is the range as a percent of
            // the mean, e.g. values 1.0 and 1.2 give 2*0.2*100/2.2 ≈ 18.2; with a Count of zero
            // the product is NaN.
            foreach (double f in fraction)
            {
                if (f > max) max = f;
                if (f < min) min = f;
                sum += f;
            }
            double delta = Math.Abs(max - min);
            return fraction.Count * delta * 100 / sum;
        }

        private static double CalcRepeatabilityLimit(double x)
        {
            // Bands are checked in order, and values below 0.01, values above 50 or NaN all fall
            // through to NaN; e.g. 0.05 gives 19 - 5.1 = 13.9.
            if (x >= 0.01 && x <= 0.1) return 19 - 102 * x;
            if (x > 0.1 && x <= 0.5) return 8;
            if (x > 0.5 && x <= 2.5) return 5.5;
            if (x > 2.5 && x <= 5) return 4;
            if (x > 5 && x <= 20) return 3.5;
            if (x > 20 && x <= 50) return 3;
            return Double.NaN;
        }

        public double CalcWAbsoluteError(IFraction fraction)
        {
            // Mass-fraction error is always zero in this calculator.
            return 0;
        }

        public double CalcXAbsoluteError(IFraction fraction)
        {
            var delta = GetDelta(fraction.Xmol);
            // Delta is a relative error in percent, so 0.01 scales it: Xmol 2.0 lies in the
            // 0.5–2.5 band, giving delta 12 and an error of 0.24; out-of-band concentrations give
            // NaN, which becomes zero below.
            var result = 0.01 * delta * fraction.Xmol;
            if (Double.IsNaN(result))
            {
                result = 0;
            }
            return result;
        }

        public static double GetSigma(double x)
        {
            if (x >= 0.01 && x <= 0.1) return 7 - 37 * x;
            if (x > 0.1 && x <= 0.5) return 3;
            if (x > 0.5 && x <= 2.5) return 2;
            if (x > 2.5 && x <= 5) return 1.5;
            if (x > 5 && x <= 20) return 1.3;
            if (x > 20 && x <= 50) return 1.0;
            return Double.NaN;
        }

        public static double GetDelta(double x)
        {
            if (x >= 0.01 && x <= 0.1) return 42 - 222 * x;
            if (x > 0.1 && x <= 0.5) return 20;
            if (x > 0.5 && x <= 2.5) return 12;
            if (x > 2.5 && x <= 5) return 10;
            if (x > 5 && x <= 20) return 8;
            if (x > 20 && x <= 50) return 5;
            return Double.NaN;
        }
    }

    public class StoRaldeza55A_DcExpandedUncertaintyCalculator : IExpandedUncertaintyCalculator, IRepeatabilityLimitCalculator, IAbsoluteErrorCalculator
    {
        public double CalcRepeatabilityLimit(IAvgFraction fraction)
        {
            switch (fraction.Count)
            {
                case 2:
                    return CalcRepeatabilityLimit(fraction.AverageConcentration);
                case 3:
                    return 3.3 * GetSigma(fraction.AverageConcentration);
                default:
                    return Double.NaN;
            }
        }

        public double CalcAcceptability(IAvgFraction fraction)
        {
            double max = double.MinValue;
            double min = double.MaxValue;
            double sum = 0.0;
            foreach (double f in fraction)
            {
                if (f > max) max = f;
                if (f < min) min = f;
                sum += f;
            }
            double delta = Math.Abs(max - min);
            return fraction.Count * delta * 100 / sum;
        }

        private static double CalcRepeatabilityLimit(double x)
        {
            // The Dc bands start lower, at 0.005, and end at 35; e.g. 0.05 gives 28 - 5.1 = 22.9.
            if (x >= 0.005 && x <= 0.01) return 47 - 1848 * x;
            if (x > 0.01 && x <= 0.1) return 28 - 102 * x;
            if (x > 0.1 && x <= 0.5) return 17;
            if (x > 0.5 && x <= 1.0) return 14;
            if (x > 1 && x <= 2) return 11;
            if (x > 2 && x <= 5) return 10;
            if (x > 5 && x <= 10) return 8;
            if (x > 10 && x <= 35) return 7;
            return Double.NaN;
        }

        public double CalcWAbsoluteError(IFraction fraction)
        {
            var delta = GetDelta(fraction.Wmass);
            // E.g. Wmass 0.008 gives delta 100 - 32 = 68 and an error of 0.01*68*0.008 = 0.00544;
            // NaN from an uncovered value becomes zero.
            var result = 0.01 * delta * fraction.Wmass;
            if (Double.IsNaN(result))
            {
                result = 0;
            }
            return result;
        }

        public double CalcXAbsoluteError(IFraction fraction)
        {
            // Mole-fraction error is always zero in this calculator.
            return 0;
        }

        private static double GetSigma(double x)
        {
            if (x >= 0.005 && x <= 0.01) return 17 - 667 * x;
            if (x > 0.01 && x <= 0.1) return 10 - 37 * x;
            if (x > 0.1 && x <= 0.5) return 6;
            if (x > 0.5 && x <= 1.0) return 5;
            if (x > 1 && x <= 2) return 4;
            if (x > 2 && x <= 5) return 3.5;
            if (x > 5 && x <= 10) return 3;
            if (x > 10 && x <= 35) return 2.5;
            return Double.NaN;
        }

        private static double GetDelta(double x)
        {
            if (x >= 0.005 && x <= 0.01) return 100 - 4000 * x;
            if (x > 0.01 && x <= 0.1) return 62 - 222 * x;
            if (x > 0.1 && x <= 0.5) return 40;
            if (x > 0.5 && x <= 1.0) return 32;
            if (x > 1 && x <= 2) return 24;
            if (x > 2 && x <= 5) return 20;
            if (x > 5 && x <= 10) return 18;
            if (x > 10 && x <= 35) return 14;
            return Double.NaN;
        }
    }

    public class StoRaldeza55A_UgcExpandedUncertaintyCalculator : IAbsoluteErrorCalculator
    {

        public double CalcWAbsoluteError(IFraction fraction)
        {
            // Only AverageCompositionFraction inputs are handled; anything else, including null,
            // throws InvalidOperationException.
            if (fraction is AverageCompositionFraction plus)
            {
                return CalcWAbsoluteError(plus);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        public double CalcXAbsoluteError(IFraction fraction)
        {
            if (fraction is AverageCompositionFraction plus)
            {
                return CalcXAbsoluteError(plus);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        private double CalcWAbsoluteError(AverageCompositionFraction ugc)
        {
            var delta = GetDelta(ugc.Wmass);
            var result = 0.01 * delta * ugc.Wmass;
            if(Double.IsNaN(result))
            {
                result = 0;
            }
            return result;
        }

        private double CalcXAbsoluteError(AverageCompositionFraction ugc)
        {
            return 0;
        }

        private static double GetDelta(double x)
        {
            // E.g. 0.05 gives 73 - 333*0.05 = 56.35; values below 0.005 or above 25 give NaN.
            if (x >= 0.005 && x <= 0.01) return 110 - 4000 * x;
            if (x > 0.01 && x <= 0.1) return 73 - 333 * x;
            if (x > 0.1 && x <= 0.5) return 40;
            if (x > 0.5 && x <= 1) return 32;
            if (x > 1 && x <= 5) return 25;
            if (x > 5 && x <= 10) return 18;
            if (x > 10 && x <= 25) return 14;
            return Double.NaN;
        }
    }
}
