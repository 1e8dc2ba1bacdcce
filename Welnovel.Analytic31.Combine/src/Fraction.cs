/*
 * One component or fraction of a composition. The constructor fixes its name, concentrations and
 * molar mass, and the calculators fill in the percentages, masses, mole counts and errors
 * afterwards.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Fraction : IFraction, IEditableSortData, IHasSortData
    {
        private ISortCTFData _sortData;

        public Fraction(string name, double avgConcentration, double avgAbsConcentration, double mr)
        {
            Name = name;
            AvgConcentration = avgConcentration;
            AvgAbsConcentration = avgAbsConcentration;
            MolarMass = mr;
        }


        public string Name { get; }
        public double Temperature { get; set; }
        public double AvgConcentration { get; }
        public double AvgAbsConcentration { get; }
        public double MolarMass { get; }

        public double Xmol { get; set; }
        public double XMolAbsoluteError { get; set; }

        public double Wmass { get; set; }
        public double XMassAbsoluteError { get; set; }

        public double Mass { get; set; }
        public double MolCount { get; set; }


        /// <summary>
        /// All values are zero, so adding this fraction leaves sums unchanged. SortData stays null.
        /// </summary>
        public static Fraction Empty(string fractionName)
        {
            return new Fraction(fractionName, 0, 0, 0);
        }

        public ISortCTFData SortData
        {
            get => _sortData;
            // Routes through the explicit interface method, so DefineSortData and direct
            // assignment set the same field.
            set => ((IEditableSortData)this).SetSortData(value);
        }
        void IEditableSortData.SetSortData(ISortCTFData sortData) => _sortData = sortData;
    }
}
