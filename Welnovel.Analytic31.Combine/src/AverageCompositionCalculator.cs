/*
 * Merges two composition results, one gas-side and one liquid-side, into a single averaged
 * composition matched by fraction name. For each name it pairs the fractions from both inputs and
 * sums their masses and mole counts. It then rescales each merged fraction to mass and mole
 * percent of the grand totals. This takes two passes, because the totals are known only after
 * every fraction has been merged. A molar mass is derived from the percentages, and when
 * configured a C+ group is merged from both inputs' UgcCPlusFraction and scaled against the same
 * totals.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class AverageCompositionCalculator
    {
        private readonly IAverageCompositionCalculatorConfig _config;
        private readonly IAbsoluteErrorCalculator _absErrorCalculator;

        public AverageCompositionCalculator(IAverageCompositionCalculatorConfig config,
            IAbsoluteErrorCalculator absoluteErrorCalculator)
        {
            _config = config;
            _absErrorCalculator = absoluteErrorCalculator;
        }

        public AverageCompositionCalculatorResult Calculate(CompositionResult dgResult, CompositionResult dcResult)
        {
            Fraction[] dgFractions = dgResult?.Fractions ?? new Fraction[0];
            Fraction[] dcFractions = dcResult?.Fractions ?? new Fraction[0];

            // Names come from SortData.Name, gas side first. Distinct keeps the first occurrence,
            // so the output lists gas-side names in their order, followed by names found only on
            // the liquid side.
            IEnumerable<string> fractionNames = dgFractions.Select(f => f.SortData.Name)
                .Concat(dcFractions.Select(f => f.SortData.Name)).Distinct();

            // At least one side must be non-null. The missing side is replaced by a zero-valued
            // Fraction.Empty, so the sums below add nothing for it and MolarMass can read both
            // sides. SortData is taken from the gas side whenever it exists.
            void CalcUgcMasAndMol(AverageCompositionFraction ugc)
            {
                if (ugc.DgFraction == null)
                {
                    ugc.DgFraction = Fraction.Empty(ugc.Name);
                    ugc.SortData = ugc.DcFraction.SortData;
                }
                else if (ugc.DcFraction == null)
                {
                    ugc.DcFraction = Fraction.Empty(ugc.Name);
                    ugc.SortData = ugc.DgFraction.SortData;
                }
                else
                {
                    ugc.SortData = ugc.DgFraction.SortData;
                }

                ugc.Mass = ugc.DgFraction.Mass + ugc.DcFraction.Mass;
                ugc.MolCount = ugc.DgFraction.MolCount + ugc.DcFraction.MolCount;
            }


            // The local function below captures these totals, so they must hold their final values
            // before it is called in the second loop.
            double ugcMassSum = 0;
            double ugcMolCountSum = 0;

            void CalcUgcFractionConcentrations(AverageCompositionFraction ugc)
            {
                // Example: a fraction with Mass 30 out of a total of 120 gets Wmass 25. A zero
                // total gives 0 instead of dividing.
                ugc.Wmass = ugcMassSum == 0 ? 0 : 100 * ugc.Mass / ugcMassSum;
                ugc.Xmol = ugcMolCountSum == 0 ? 0 : 100 * ugc.MolCount / ugcMolCountSum;

                ugc.XMassAbsoluteError = _absErrorCalculator.CalcWAbsoluteError(ugc);
                ugc.XMolAbsoluteError = _absErrorCalculator.CalcXAbsoluteError(ugc);
            }

            List<AverageCompositionFraction> ugcFractions = new List<AverageCompositionFraction>();
            foreach (string fractionName in fractionNames)
            {
                // If one result holds two fractions with the same sort name, only the first is
                // used.
                Fraction dgFraction = dgFractions.FirstOrDefault(f => f.SortData.Name == fractionName);
                Fraction dcFraction = dcFractions.FirstOrDefault(f => f.SortData.Name == fractionName);

                if (dgFraction != null || dcFraction != null)
                {
                    AverageCompositionFraction ugcFraction = new AverageCompositionFraction();
                    if (dcFraction == null)
                    {
                        ugcFraction.Name = dgFraction.Name;
                        ugcFraction.DgFraction = dgFraction;
                    }
                    else if (dgFraction == null)
                    {
                        ugcFraction.Name = dcFraction.Name;
                        ugcFraction.DcFraction = dcFraction;
                    }
                    else
                    {
                        bool namesAreEqual = dgFraction.Name == dcFraction.Name;
                        // If the two sources' display names differ, the shared sort-data name is
                        // used instead.
                        ugcFraction.Name = namesAreEqual ? dgFraction.Name : fractionName;
                        ugcFraction.DgFraction = dgFraction;
                        ugcFraction.DcFraction = dcFraction;
                    }

                    CalcUgcMasAndMol(ugcFraction);

                    ugcMassSum += ugcFraction.Mass;
                    ugcMolCountSum += ugcFraction.MolCount;

                    ugcFractions.Add(ugcFraction);
                }
            }

            double ugcMolarMass = 0;
            // This second pass runs only after both sums are complete.
            foreach (AverageCompositionFraction ugc in ugcFractions)
            {
                CalcUgcFractionConcentrations(ugc);
                ugcMolarMass += ugc.MolarMass == 0 ? 0 : ugc.Wmass / ugc.MolarMass;
            }

            ugcMolarMass = ugcMolarMass == 0 ? 0 : 100 / ugcMolarMass;

            IFraction dgUgcCPlus = dgResult == null ? dcResult.UgcCPlusFraction : dgResult.UgcCPlusFraction;

            AverageCompositionFraction ugcCPlus = null;
            if (_config.UgcNeedCPlusGroup)
            {
                // The group takes its name from the gas-side C+ fraction when a gas result exists,
                // otherwise from the liquid side.
                AverageCompositionFraction ugCPlusGroup = new AverageCompositionFraction {Name = dgUgcCPlus.Name};

                ugCPlusGroup.DgFraction = dgResult?.UgcCPlusFraction;
                ugCPlusGroup.DcFraction = dcResult?.UgcCPlusFraction;

                ugcCPlus = ugCPlusGroup;
                // The C+ group is not added to ugcMassSum or ugcMolCountSum. Its percentages are
                // therefore relative to the listed fractions, whose totals already include the
                // group's members.
                CalcUgcMasAndMol(ugcCPlus);
                CalcUgcFractionConcentrations(ugcCPlus);
            }

            return new AverageCompositionCalculatorResult()
            {
                Fractions = ugcFractions.ToArray(),
                MolarMass = ugcMolarMass,
                CPlus = ugcCPlus
            };
        }
    }
}
