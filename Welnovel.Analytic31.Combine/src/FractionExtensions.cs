/*
 * Helpers shared by the composition calculators. One tests whether a fraction belongs to a C+
 * group. One merges the fractions of several averaged tables into CompositionCalculator input by
 * name. One assigns sort data by looking up a component by synonym.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static class FractionExtensions
    {
        /// <summary>
        /// Returns true only when the name parses to a carbon number at or above cnPlus and the
        /// fraction is not individual. For example, with cnPlus 6, a name parsed to 7 enters and
        /// one parsed to 5 does not. SortData is read only after a successful parse.
        /// </summary>
        public static bool IsEnterToCPlusFraction(this IFraction fraction, int cnPlus)
        {
            return DistillationCommonFunctions.TryParseCnName(fraction.Name, out int cn, out bool isCn)
                && (cn >= cnPlus) && !fraction.SortData.IsIndividual;
        }


        private class CompositionCalculatorFractionData : ICompositionCalculatorFractionData, IHasSortData
        {
            public string Name { get; set; }

            public double Temperature { get; set; }
            public double Concentration { get; set; }
            public double AbsConcentration { get; set; }
            public double MolarMass { get; set; }

            public ISortCTFData SortData { get; set; }
        }

        /// <summary>
        /// Fractions from all tables are grouped by name. A single occurrence is copied as it is.
        /// For several occurrences, concentrations and absolute concentrations are summed, while
        /// temperature and molar mass are weighted by each table's AvgConcentration. Name and
        /// SortData always come from the first occurrence.
        /// </summary>
        public static List<ICompositionCalculatorFractionData> GetFractions(
            this IEnumerable<AverageTable<DistCommonFraction>> avgTables)
        {
            return avgTables.SelectMany(
                    DistillationCommonFunctions.IdentityFunction,
                    (table, fraction) =>
                        new {TableName = table.TableName, Fraction = fraction}
                )
                .GroupBy(d => d.Fraction.Name, DistillationCommonFunctions.IdentityFunction,
                    (fractionName, ts) =>
                    {
                        ts = DistillationCommonFunctions.AsArray(ts);

                        var sameNameFracs = ts.First();
                        double temperature = sameNameFracs.Fraction.Temperature;
                        double concentration = sameNameFracs.Fraction.AvgConcentration;
                        double absConcentration = sameNameFracs.Fraction.AvgAbsConcentration;
                        double molarMass = sameNameFracs.Fraction.MolarMass;

                        if (ts.Count() > 1)
                        {
                            temperature = DistillationCommonFunctions
                                .WeightedAverageByProduct(ts.Select(s =>
                                        Tuple.Create(s.Fraction.Temperature, s.Fraction.AvgConcentration))).Item1;

                            concentration = ts.Sum(s => s.Fraction.AvgConcentration);
                            absConcentration = ts.Sum(s => s.Fraction.AvgAbsConcentration);

                            molarMass = DistillationCommonFunctions.WeightedAverageByProduct(
                                ts.Select(s => Tuple.Create(s.Fraction.MolarMass,
                                    s.Fraction.AvgConcentration)
                                )).Item1;
                        }

                        return new CompositionCalculatorFractionData()
                        {
                            Name = sameNameFracs.Fraction.Name,
                            Temperature = temperature,
                            Concentration = concentration,
                            AbsConcentration = absConcentration,
                            MolarMass = molarMass,
                            SortData = sameNameFracs.Fraction.SortData
                        };
                    })
                .ToList<ICompositionCalculatorFractionData>();
        }


        /// <summary>
        /// Assigns sort data to each holder in turn.
        /// </summary>
        public static void DefineSortData(this DistillationBaseCalculator calculator,
            IEnumerable<IEditableSortData> sortDataHolders)
        {
            foreach (var sortDataHolder in sortDataHolders)
            {
                DefineSortData(calculator, sortDataHolder);
            }
        }
        public static void DefineSortData(this DistillationBaseCalculator calculator,
            IEditableSortData sortDataHolder)
        {
            // A name that parses as a carbon number is rewritten into the form produced by
            // MakeNameByCn before lookup; any other name is looked up as it is. The
            // non-short-circuit & evaluates both sides.
            string compName =
                DistillationCommonFunctions.TryParseCnName(sortDataHolder.Name, out int cn, out bool isCn) & isCn
                    ? DistillationCommonFunctions.MakeNameByCn(cn, false)
                    : sortDataHolder.Name;

            var distComponent = calculator.GetComponentBySynonym(compName);

            // A known component supplies the sort data; otherwise it is built from the holder's
            // own name and temperature.
            ISortCTFData sortData = distComponent == null
                ? new SortCTFData(sortDataHolder.Name, sortDataHolder.Temperature)
                : new SortCTFData(distComponent);

            sortDataHolder.SetSortData(sortData);
        }
    }
}
