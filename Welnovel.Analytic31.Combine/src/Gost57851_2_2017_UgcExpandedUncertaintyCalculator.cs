/*
 * Combines two uncertainties into one for an averaged fraction. The Dg calculator's value and the
 * Dc calculator's value are weighted by the shares of the fraction's mass (for the mass error) or
 * mol count (for the mole error) that come from its DgFraction and DcFraction. Both calculators
 * are supplied through the constructor, and the Dg one also provides the category lookup.
 */
using System;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost57851_2_2017_UgcExpandedUncertaintyCalculator : IAbsoluteErrorCalculator
    {
        private readonly Gost57851_2_2017_DgExpandedUncertaintyCalculator _dgExpandedUncertaintyCalculator;
        private readonly Gost57851_2_2017_DcExpandedUncertaintyCalculator _dcExpandedUncertaintyCalculator;

        public Gost57851_2_2017_UgcExpandedUncertaintyCalculator(Gost57851_2_2017_DgExpandedUncertaintyCalculator dgExpandedUncertaintyCalculator
            , Gost57851_2_2017_DcExpandedUncertaintyCalculator dcExpandedUncertaintyCalculator)
        {
            _dgExpandedUncertaintyCalculator = dgExpandedUncertaintyCalculator;
            _dcExpandedUncertaintyCalculator = dcExpandedUncertaintyCalculator;
        }

        /// <summary>
        /// Only AverageCompositionFraction is accepted; any other IFraction, or null, throws
        /// InvalidOperationException.
        /// </summary>
        public double CalcWAbsoluteError(IFraction fraction)
        {
            var ugc = fraction as AverageCompositionFraction;
            if (ugc != null)
            {
                return CalcWAbsoluteError(ugc);
            }

            throw new InvalidOperationException();
        }

        public double CalcXAbsoluteError(IFraction fraction)
        {
            var ugc = fraction as AverageCompositionFraction;
            if (ugc != null)
            {
                return CalcXAbsoluteError(ugc);
            }

            throw new InvalidOperationException();
        }

        private double CalcWAbsoluteError(AverageCompositionFraction ugc)
        {
            var type = _dgExpandedUncertaintyCalculator.GetDgType(ugc.Name);
                
            double g1 = ugc.DgFraction.Mass;
            double g2 = ugc.DcFraction.Mass;
            double g = ugc.Mass;

            // Uses the same relative-uncertainty scaling as the Dg calculator's
            // CalcWAbsoluteError, with NaN mapped to 0.
            double u1 = ugc.Wmass * _dgExpandedUncertaintyCalculator.CalcExpandedUncertainty(ugc.Xmol, type) / ugc.Xmol;
            if (double.IsNaN(u1))
            {
                u1 = 0;
            }

            double u2 = ugc.Wmass * _dcExpandedUncertaintyCalculator.CalcExpandedUncertaintyByMass(ugc.Wmass) /100;
            if (double.IsNaN(u2))
            {
                u2 = 0;
            }

            // Example: masses 30 and 70 out of 100, with u1 0.2 and u2 0.1, give 0.3 × 0.2 + 0.7 ×
            // 0.1 = 0.13. When all masses are zero the result is NaN, which becomes 0.
            double result = g1 / g * u1 + g2 / g * u2;
            if (double.IsNaN(result))
            {
                result = 0;
            }

            return result;
        }

        private double CalcXAbsoluteError(AverageCompositionFraction ugc)
        {
            var type = _dgExpandedUncertaintyCalculator.GetDgType(ugc.Name);

            double afg = ugc.DgFraction.MolCount;
            double afl = ugc.DcFraction.MolCount;
            double af = ugc.MolCount;

            // Unlike the mass path, the Dg value is used directly as the mole-fraction error,
            // without rescaling.
            double u1 = _dgExpandedUncertaintyCalculator.CalcExpandedUncertainty(ugc.Xmol, type);
            if (double.IsNaN(u1))
            {
                u1 = 0;
            }

            // The Dc value is scaled by Xmol/100 before it is weighted.
            double u2 = ugc.Xmol * _dcExpandedUncertaintyCalculator.CalcExpandedUncertaintyByMolar(ugc.Xmol) / 100;
            if (double.IsNaN(u2))
            {
                u2 = 0;
            }

            // Weights by mol counts the same way the mass version weights by masses. A zero total
            // with zero parts gives NaN, which becomes 0.
            double result = afg / af * u1 + afl / af * u2;
            if (double.IsNaN(result))
            {
                result = 0;
            }

            return result;
        }
    }
}
