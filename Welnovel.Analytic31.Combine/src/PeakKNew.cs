/*
 * Provides a polynomial basis made of power functions from x^0 to x^4, and GetBaseFunction returns
 * its first len entries for a fit of that many terms. PeakKNew and ConcPeakKNew only hold state:
 * per-component lists of concentrations, responses, volumes and uncertainties, scalar results and
 * flags, and per-level records. No property here is computed or checked by the classes themselves.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    using Base;
    using System.Collections.Generic;

    public class PeakKNew
    {
        public delegate double BaseFunction(double x);

        /// <summary>
        /// Index i holds the function for x^i, so a basis of length n covers degrees 0 to n-1. The
        /// array is static and public, so replacing an element changes the result of every
        /// GetBaseFunction call.
        /// </summary>
        public static BaseFunction[] PowerFunctions = new BaseFunction[] { 
            new BaseFunction(ZeroPower), new BaseFunction(FirstPower), new BaseFunction(SecondPower), new BaseFunction(ThirdPower), new BaseFunction(ForthPower) };

        private static double ZeroPower(double x)
        {
            return 1.0;
        }

        private static double FirstPower(double x)
        {
            return x;
        }

        private static double SecondPower(double x)
        {
            return x * x;
        }

        private static double ThirdPower(double x)
        {
            return ((x * x) * x);
        }

        private static double ForthPower(double x)
        {
            // Squares x*x a second time instead of multiplying four times; for x = 2 it gives 4*4
            // = 16.
            return ((x * x) * (x * x));
        }

        /// <summary>
        /// Copies PowerFunctions[0..len-1]; len 3 gives {1, x, x^2}. A len of 0 returns an empty
        /// array, and a len above 5 throws IndexOutOfRangeException when it reaches the sixth
        /// element.
        /// </summary>
        public BaseFunction[] GetBaseFunction(int len)
        {
            BaseFunction[] funcArray = new BaseFunction[len];
            for (int i = 0; i <= (len - 1); i++)
            {
                funcArray[i] = PowerFunctions[i];
            }
            return funcArray;
        }

        public double SequenceNumber { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// One record per concentration level, each with its own peak wrappers and acceptability
        /// flag.
        /// </summary>
        public List<ConcPeakKNew> ConcPeaks { get; set; }
        public List<double> ConcsC { get; set; }
        public List<double> Concs { get; set; }
        public int _stepeneiSvobody { get; set; }

        public List<double> Resps { get; set; }
        public List<double> Uncerts { get; set; }
        public List<double> Quans { get; set; }
        public List<double> QuansU { get; set; }
        public List<double> Coefficients { get; set; }
        public List<double> Volumes { get; set; }
        public int Degree { get; set; }
        public double _varianceGSO { get; set; }
        public double _varianceSample { get; set; }
        public int FunctionType { get; set; }
        public int FreeFactorExists { get; set; }
        public string Note { get; set; }
        public double[,] ftfObr { get; set; }
        public List<double> ResponcesES { get; set; }
        public List<double> VolumesES { get; set; }
        public List<double> ConcentrationsES { get; set; }
        public double Smse2 { get; set; }
        public double X { get; set; }
        public double SX { get; set; }
        public double XStar { get; set; }
        public double SxStar { get; set; }
        public double DeltaXStar { get; set; }
        public double Uotn { get; set; }
        public double Uabs { get; set; }
        public bool GsoConcsEqual { get; set; }

        public double GsoConc { get; set; }
        public double GSOUncertPredef { get; set; }
        public bool GradAndCalc { get; set; }
        public double _concentrationsGSOByCalFuncAvg { get; set; }
        public double _concentrationsSampleByCalFuncAvg { get; set; }
        public string Standard { get; set; }
        public List<double> ConcentrationsGSO { get; set; }
        public List<double> ResponcesGSO { get; set; }
        public List<double> VolumesGSO { get; set; }
        public double ExtraMinConc { get; set; }
        public double ExtraMaxConc { get; set; }
        public List<string> Messages { get; set; }
        public bool SumConcNotInRange { get; set; }
        public bool ComponentConcNotInRange { get; set; }
        public bool IsSingleLevelCalced { get; set; }
    }

    /// <summary>
    /// Per-level record: a name, a concentration, Fact and Krit values with their rounded forms,
    /// the PeakWrapper list behind them, and two flags.
    /// </summary>
    public class ConcPeakKNew
    {
        public string Name { get; set; }
        public double Conc { get; set; }
        public double Fact { get; set; }
        public double Krit { get; set; }
        public double FactRound { get; set; }
        public double KritRound { get; set; }
        public List<PeakWrapper> PeaksW { get; set; }
        public bool Acceptability { get; set; }
        public bool NonNormalized { get; set; }
    }
}
