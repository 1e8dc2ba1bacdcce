/*
 * Declares plain holders for a peak-based concentration calculation: per-component sample results,
 * a coefficient with its peak wrappers and concentrations, per-concentration groups of area and
 * volume readings with normative limits and pass flags, and a serializable settings record. None
 * of the types has any behaviour, and each list property starts null until a caller assigns it.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class PeakCalcSample
    {
        public string Name { get; set; }
        public List<double> CalcConcs { get; set; }
        public double AverageConc { get; set; }
        public double UncertMol { get; set; }
        public double UncertRel { get; set; }
        public double RangeValue { get; set; }
        public double RangeNorm { get; set; }
        public bool Acceptability { get; set; }
        public string RangeCheck { get; set; }
    }
    /// <summary>
    /// Groups one named component's peak wrappers with its K value and concentrations. ConcColl and
    /// ConcW are separate lists, and nothing here keeps them the same length.
    /// </summary>
    public class PeakCalcK
    {
        public string Name { get; set; }
        public List<Base.PeakWrapper> PeaksWrappers { get; set; }
        public double K { get; set; }
        public List<double> ConcColl { get; set; }
        public List<ConcW> ConcW { get; set; }
    }
    public class ConcAreasVolumes
    {
        public double ConcCalc { get; set; }
        public double Area { get; set; }
        public double Volume { get; set; }
    }
    /// <summary>
    /// Each numbered Acceptability flag follows the pair of values it is grouped with, such as
    /// Acceptability2 after AccuracyFormula86 and NormativeTable2_2raza. Every flag defaults to
    /// false until it is set.
    /// </summary>
    public class ConcW
    {
        public double Conc { get; set; }
        public List<ConcAreasVolumes> AV { get; set; }
        public double AverageArea { get; set; }
        public double NormativeFormula81 { get; set; }
        public double NormativeTable2 { get; set; }
        public bool Acceptability { get; set; }
        public double Volume { get; set; }
        public double ConcMeasuredAverage { get; set; }
        public double AccuracyFormula86 { get; set; }
        public double NormativeTable2_2raza { get; set; }
        public bool Acceptability2 { get; set; }
        public double RangeFormula87 { get; set; }
        public double NormativeTable2_3dot3raza { get; set; }
        public bool Acceptability3 { get; set; }
        public double NormativeTable2_2dot8raza { get; set; }
        public bool Acceptability4 { get; set; }
        public double AverageConc { get; set; }
        public double RangeF11 { get; set; }
        public double NormativeF11 { get; set; }
        public bool Acceptability5 { get; set; }
        public string RangeCheck { get; set; }
    }
    /// <summary>
    /// Marked Serializable so that runtime serializers accept it. Round is stored as a string, not
    /// as a number.
    /// </summary>
    [System.Serializable]
    public class Mvi263Settings
    {
        public string CurrentCalcString { get; set; }
        public string Round { get; set; }
        public bool SignalNoise { get; set; }
    }
}
