/*
 * Holds the merged composition produced by AverageCompositionCalculator. It exposes its typed
 * fraction array and C+ group through the ICompositionResult interface. Each
 * AverageCompositionFraction keeps references to both source fractions and derives its molar mass
 * from them.
 */
using System.Collections.Generic;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// AverageCompositionCalculator sets only Fractions, MolarMass and CPlus. Density, GasFactor,
    /// Mass and DgVolume keep their defaults there.
    /// </summary>
    public class AverageCompositionCalculatorResult : ICompositionResult
    {
        public AverageCompositionFraction[] Fractions { get; set; }

        public double Density { get; set; }
        public double GasFactor { get; set; }
        public double Mass { get; set; }
        public double MolarMass { get; set; }
        public double DgVolume { get; set; }

        public AverageCompositionFraction CPlus { get; set; }


        IEnumerable<IFraction> ICompositionResult.Fractions => Fractions;
        IFraction ICompositionResult.CPlusFraction => CPlus;
    }

    public class AverageCompositionFraction : IFraction, IEditableSortData, IHasSortData
    {
        private ISortCTFData _sortData;


        public string Name { get; set; }
        public double Temperature { get; set; }
        public IFraction DgFraction { get; set; }
        public IFraction DcFraction { get; set; }


        /// <summary>
        /// This is always NaN, so any sum of AvgConcentration that includes a merged fraction is
        /// NaN.
        /// </summary>
        public double AvgConcentration => double.NaN;

        public double AvgAbsConcentration => 0;
        public double Mass { get; set; }
        public double Wmass { get; set; }
        public double XMassAbsoluteError { get; set; }

        public double MolCount { get; set; }
        public double Xmol { get; set; }
        public double XMolAbsoluteError { get; set; }

        /// <summary>
        /// Both DgFraction and DcFraction must be non-null, which CalcUgcMasAndMol ensures. The
        /// result averages the two molar masses weighted by each source's own Wmass, with NaN
        /// treated as 0. Example: Mr 16 at 10% and Mr 44 at 30% gives (160 + 1320) / 40 = 37.
        /// </summary>
        public double MolarMass
        {
            get
            {
                double dgMr = double.IsNaN(DgFraction.MolarMass) ? 0 : DgFraction.MolarMass;
                double dgMass = DgFraction.Wmass;
                double dcMr = double.IsNaN(DcFraction.MolarMass) ? 0 : DcFraction.MolarMass;
                double dcMass = DcFraction.Wmass;

                double denom = dgMass + dcMass;
                return denom != 0 ? ((dgMr * dgMass) + (dcMr * dcMass)) / denom : 0;
            }
        }

        public ISortCTFData SortData
        {
            get => _sortData;
            // The setter goes through the explicit interface method, so direct assignment and
            // DefineSortData write the same field.
            set => ((IEditableSortData)this).SetSortData(value);
        }
        void IEditableSortData.SetSortData(ISortCTFData sortData) => _sortData = sortData;
    }
}
