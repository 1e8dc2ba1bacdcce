/*
 * Holds fixed physical data for each SolventType and supplies it to the solvent calculator. A
 * static table maps every SolventType member to one immutable Solvent built during type
 * initialization, and GetSolvent is the only way to read it. Calculation.Calc looks up the solvent
 * named by settings.SolventType and raises 10 to A − B/(C + InletTemperature). It scales that by
 * 133.324 to get a pressure, then uses MolarMass and Density in the stripping-speed formula.
 */
using System.Collections.Generic;

namespace Welnovel.Panel.SimplePM3.SolventCalculator
{
    /// <summary>
    /// An immutable record of one solvent's constants. The private setters are written only by the
    /// constructor, so an instance never changes after it is placed in the table. SolventType
    /// repeats the dictionary key the instance is stored under.
    /// </summary>
    public class Solvent
    {
        /// <summary>
        /// Takes values in table order: molar mass, density, then the coefficients A, B and C. All
        /// five numbers are doubles, so swapping two of them still compiles. For water the call is
        /// (Water, 18.015, 998.2, 8.05573, 1723.6425, 233.08). Across the table, A lies between
        /// about 6.9 and 8.2, B between about 1100 and 1730, and C between about 210 and 260.
        /// </summary>
        public Solvent(SolventType solventType, double molarMass, double density, double a, double b, double c)
        {
            this.SolventType = solventType;
            MolarMass = molarMass;
            Density = density;
            A = a;
            B = b;
            C = c;
        }

        /// <summary>
        /// Matches the key under which the table stores this instance, so code holding only a
        /// Solvent can still tell which member it belongs to.
        /// </summary>
        public SolventType SolventType { get; private set; }

        /// <summary>
        /// Multiplies the vapour pressure in the numerator of Calc's stripping-speed formula. A
        /// heavier solvent therefore gives a proportionally higher speed at equal pressure;
        /// Toluene's 92.139 against Water's 18.015 is about 5.1 times.
        /// </summary>
        public double MolarMass { get; private set; }

        /// <summary>
        /// Divides in the denominator of Calc's stripping-speed formula, together with R and the
        /// absolute temperature. A larger value therefore lowers the speed; Cloroform's 1483.2
        /// against Pentane's 626.2 lowers it by a factor of about 2.37 when the other terms are
        /// equal.
        /// </summary>
        public double Density { get; private set; }

        /// <summary>
        /// The constant term of the base-10 exponent A − B/(C + T) in Calc, where T is
        /// InletTemperature. Raising A by 1 multiplies the pressure tenfold.
        /// </summary>
        public double A { get; private set; }

        /// <summary>
        /// Subtracted after division by C + T, so as T rises the fraction shrinks and the pressure
        /// grows. For Water at T = 100, 1723.6425 / 333.08 ≈ 5.1749.
        /// </summary>
        public double B { get; private set; }

        /// <summary>
        /// Added to InletTemperature before B is divided by it. At exactly T = −C, B / 0 is
        /// infinite and Math.Pow(10, −Infinity) returns 0, so the pressure is 0. Finishing the
        /// Water example: 8.05573 − 5.1749 ≈ 2.8808, 10^2.8808 ≈ 760, and 760 × 133.324 ≈ 101,300.
        /// </summary>
        public double C { get; private set; }
    }

    /// <summary>
    /// A static lookup over one shared table with no mutators, so every caller receives the same
    /// Solvent instances.
    /// </summary>
    public static class Solvents
    {
        /// <summary>
        /// Declared as an extension method, so both Solvents.GetSolvent(type) and type.GetSolvent()
        /// compile.
        /// </summary>
        public static Solvent GetSolvent(this SolventType solventType)
        {
            // Uses the dictionary indexer, so a SolventType cast from an int that matches no
            // member throws KeyNotFoundException rather than returning null.
            return _solvents[solventType];
        }


        /// <summary>
        /// Built once during type initialization of Solvents, with one entry per SolventType member
        /// (21 in all), so any defined value passed to GetSolvent is found. A new SolventType
        /// member without a matching row here makes GetSolvent throw for that member. A second row
        /// for an existing key makes the collection initializer throw ArgumentException during type
        /// initialization, which surfaces as TypeInitializationException on first use.
        /// </summary>
        private static readonly Dictionary<SolventType, Solvent> _solvents = new Dictionary<SolventType, Solvent>
                                                                        {
                                                                            {
                                                                                SolventType.Acetone,
                                                                                new Solvent(SolventType.Acetone,
                                                                                            58.079, 790.8, 7.31742,
                                                                                            1315.6735, 240.479)
                                                                                },
                                                                            {
                                                                                SolventType.Acitonotrile,
                                                                                new Solvent(SolventType.Acitonotrile,
                                                                                            41.052, 785.7, 7.54423,
                                                                                            1583.4004, 257.887)
                                                                                },
                                                                            {
                                                                                SolventType.Water,
                                                                                new Solvent(SolventType.Water, 18.015,
                                                                                            998.2, 8.05573,
                                                                                            1723.6425, 233.08)
                                                                                },
                                                                            {
                                                                                SolventType.Hexane,
                                                                                new Solvent(SolventType.Hexane, 86.175,
                                                                                            659.3, 6.98978, 1216.9154,
                                                                                            227.451)
                                                                                },
                                                                            {
                                                                                SolventType.Heptane,
                                                                                new Solvent(SolventType.Heptane,
                                                                                            100.202, 683.7, 7.0467,
                                                                                            1341.8887, 223.733)
                                                                                },
                                                                            {
                                                                                SolventType.Dioxane,
                                                                                new Solvent(SolventType.Dioxane,
                                                                                            88.106, 1033.6,
                                                                                            7.30749, 1487.9209,
                                                                                            234.976)
                                                                                },
                                                                            {
                                                                                SolventType.Dichloromethane,
                                                                                new Solvent(
                                                                                    SolventType.Dichloromethane,
                                                                                    84.933, 1325.6, 7.10959,
                                                                                    1151.4617, 232.442)
                                                                                },
                                                                            {
                                                                                SolventType.DiethilEther,
                                                                                new Solvent(SolventType.DiethilEther,
                                                                                            74.121, 713.6, 7.0403,
                                                                                            1111.4449, 232.657)
                                                                                },
                                                                            {
                                                                                SolventType.IsoOctane,
                                                                                new Solvent(SolventType.IsoOctane,
                                                                                            114.229, 691.9,
                                                                                            6.99021, 1358.7529,
                                                                                            231.405)
                                                                                },
                                                                            {
                                                                                SolventType.Isopropanol,
                                                                                new Solvent(SolventType.Isopropanol,
                                                                                            60.095, 785.5,
                                                                                            7.82517, 1482.1331,
                                                                                            217.413)
                                                                                },
                                                                            {
                                                                                SolventType.Methanol,
                                                                                new Solvent(SolventType.Methanol,
                                                                                            32.042, 791.4,
                                                                                            8.08404, 1580.4585,
                                                                                            239.096)
                                                                                },
                                                                            {
                                                                                SolventType.Pentane,
                                                                                new Solvent(SolventType.Pentane,
                                                                                            72.149, 626.2, 7.00892,
                                                                                            1134.1488, 238.678)
                                                                                },
                                                                            {
                                                                                SolventType.Propanol,
                                                                                new Solvent(SolventType.Propanol,
                                                                                            60.095, 803.7, 7.77658,
                                                                                            1518.7957, 213.076)
                                                                                },
                                                                            {
                                                                                SolventType.CarbonBisulfide,
                                                                                new Solvent(
                                                                                    SolventType.CarbonBisulfide,
                                                                                    76.141, 1263.2, 7.2179,
                                                                                    1303.7883, 254.39)
                                                                                },
                                                                            {
                                                                                SolventType.Tetrahydrofuran,
                                                                                new Solvent(
                                                                                    SolventType.Tetrahydrofuran,
                                                                                    72.106, 889.2, 7.05977,
                                                                                    1247.2958, 232.621)
                                                                                },
                                                                            {
                                                                                SolventType.Toluene,
                                                                                new Solvent(SolventType.Toluene,
                                                                                            92.139, 866.9, 7.13657,
                                                                                            1457.2871, 231.827)
                                                                                },
                                                                            {
                                                                                SolventType.Cloroform,
                                                                                new Solvent(SolventType.Cloroform,
                                                                                            119.378, 1483.2,
                                                                                            7.11289, 1233.0732,
                                                                                            230.213)
                                                                                },
                                                                            {
                                                                                SolventType.Cyclohexane,
                                                                                new Solvent(SolventType.Cyclohexane,
                                                                                            84.159, 778.6, 6.88938,
                                                                                            1200.8256, 218.815)
                                                                                },
                                                                            {
                                                                                SolventType.CarbonTetrachloride,
                                                                                new Solvent(
                                                                                    SolventType.CarbonTetrachloride,
                                                                                    153.823, 1594, 7.01101,
                                                                                    1278.4541, 232.888)
                                                                                },
                                                                            {
                                                                                SolventType.Ethanol,
                                                                                new Solvent(SolventType.Ethanol,
                                                                                            46.068, 789.3, 8.12875,
                                                                                            1660.8713, 238.131)
                                                                                },
                                                                            {
                                                                                SolventType.EthilAcetate,
                                                                                new Solvent(SolventType.EthilAcetate,
                                                                                            88.106, 900.6, 7.2601,
                                                                                            1338.5652, 228.608)
                                                                                }
                                                                        };
    }
}
