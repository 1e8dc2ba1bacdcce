/*
 * Plain data holders for report content: peak components, group totals, the collected report
 * inputs and report settings. None of these types contains any logic; each only stores what
 * callers assign.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
   /// <summary>
   /// Carries one component's values. Several numbers appear both as a double and as a separate
   /// output string, so the string can differ from the number it shows.
   /// </summary>
   public class PeakComponent2
    {
        #region Properties
        public string Name { get; set; }
        public double Concentration { get; set; }
        public string OutputConcentration { get; set; }
        public double MolarConcentration { get; set; }
        public double MolarMass { get; set; }
        public double MassConcentration { get; set; }
        public double MolarUncertainty { get; set; }
        public double Uncertainty { get; set; }
        public double Temp { get; set; }
        public string ChromName1 { get; set; }
        public string ChromName2 { get; set; }
        public int PeakCount { get; set; }
        public string ResultGroup { get; set; }
        public List<string> Names { get; set; }
        public string Group { get; set; }
        #endregion

    }
   /// <summary>
   /// Holds one group's molar and mass totals, each kept as a number and as its output text.
   /// </summary>
   public class GroupComposition
    {
        #region Properties
        public string GroupName { get; set; }
        public double MolarDouble { get; set; }
        public double MassDouble { get; set; }
        public string MolarOutput { get; set; }
        public string MassOutput { get; set; }
        #endregion

    }
   public class ReportObject
   {
       /// <summary>
       /// Each argument is assigned to its property as given. Collections are stored by reference,
       /// so later changes by the caller show through this object.
       /// </summary>
       public ReportObject(string resPath, string compMess, string homogeniousMess, string errorConcMess, ICollection<ChromatogramWrapper1> cChromsRes, List<PeakComponent2> peaks, List<PeakComponent2> peaksGrad, List<Chromatogram1> chromsInput, List<Chromatogram1> chromsInputGrad, List<ResultPeaksMassMolar2> rplgmmConc, List<CallibrationControlAndConvergenceTable> callibrationCt, List<CallibrationControlAndConvergenceTable> convergenceCt, List<GroupComposition> groupCt, Gost33012Settings resSet)
       {
           ResultPath = resPath;
           ComponentsMessage = compMess;
           HomogeniousMessage = homogeniousMess;
           ErrorConcentrationMessage = errorConcMess;
           CallibrationChromatogramsResult = cChromsRes;
           PCs = peaks;
           PCsGrad = peaksGrad;
           InputChroms = chromsInput;
           InputChromsGrad = chromsInputGrad;
           LiqGasMassMolarConcentrations = rplgmmConc;
           CallibrationControlTable = callibrationCt;
           ConvergenceControlTable = convergenceCt;
           GroupCompositionTable = groupCt;
           ReportSettings = resSet;
           
       }
       public ICollection<ChromatogramWrapper1> CallibrationChromatogramsResult { get; set; }
       public string ResultPath { get; set; }
       public string ComponentsMessage { get; set; }
       public string ErrorConcentrationMessage { get; set; }
       public List<PeakComponent2> PCs { get; set; }
       public List<PeakComponent2> PCsGrad { get; set; }
       public List<Chromatogram1> InputChroms { get; set; }
       public List<Chromatogram1> InputChromsGrad { get; set; }
       public List<ResultPeaksMassMolar2> LiqGasMassMolarConcentrations { get; set; }
       public List<CallibrationControlAndConvergenceTable> CallibrationControlTable { get; set; }
       public List<CallibrationControlAndConvergenceTable> ConvergenceControlTable { get; set; }
       public List<GroupComposition> GroupCompositionTable { get; set; }
       /// <summary>
       /// The setter is internal, so only code in this assembly can replace the settings after
       /// construction.
       /// </summary>
       public Gost33012Settings ReportSettings { get; internal set; }
       public string HomogeniousMessage { get; set; }
   }
    /// <summary>
    /// Report options for this calculation: whether to correct the maximum concentration, and the
    /// output data text.
    /// </summary>
    public class Gost33012Settings
    {
        public bool CorrectMaxConcentration { get; set; }
        public string OutData { get; set; }

        /// <summary>
        /// A public field rather than a property; it starts false and is changed only by code
        /// outside this class.
        /// </summary>
        public bool TheEventHappend = false;
    }
}
