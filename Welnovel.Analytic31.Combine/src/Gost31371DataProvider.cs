/*
 * Holds the shared state of one calculation: lists of analysed, calibrated, control, linearity and
 * result peaks, name lists collected for unacceptable cases, mode flags, rounding settings and the
 * per-group calibration lookup. None of its lists are created here, so each stays null until a
 * caller assigns it.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Reference;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost31371DataProvider
    {
        public List<PeakWrapper> AllPeaks { get; set; }
        public List<PeakWrapper> AllCalibratedPeaks { get; set; }
        public List<PeakWrapper> AllControlPeaks { get; set; }
        public List<PeakWrapper> AllCheckLinearityPeaks { get; set; }
        public List<PeakWrapper> AllPeaksToResult { get; set; }
        public List<Gost31371R2AcceptabilityData> R2AcceptabilityData { get; set; }
        public List<string> PeaksUnacceptable { get; set; } 
        public List<string> UnacceptableCalcAllConcentrations { get; set; } 
        public List<string> UnacceptableStandardSampleInfo { get; set; } 
        public List<string> UnacceptableCalibrationFactorsAorB { get; set; } 
        public List<string> UnacceptableCalibrationFactorsV { get; set; } 
        public List<string> UnacceptableStandardAndSampleCompliance { get; set; } 
        public List<string> PeaksUncertMethodAForce { get; set; }
        public List<string> PeaksLessRangeOfTable1 { get; set; }
        public bool IsCalcMethodAuto { get; set; }
        public bool IsMethaneByDifference { get; set; }
        public bool IsWarnExist { get; set; }
        public string MainPeakName { get; set; }
        public string MethaneName { get; set; }
        public DeltaValueRounded ConcUncertC6 { get; set; }
        public DeltaValueRounded ConcUncertC6AndHigher { get; set; }
        public string Round { get; set; }
        public Gost31371IndividualParametersInGroups AnalysedPeakIndividualParameters { get; set; }
        /// <summary>
        /// Uses ordinal, case-sensitive string equality, so a differently cased name is not the
        /// main peak, and a null name matches while MainPeakName is still unset.
        /// </summary>
        public bool IsMainPeak(string name)
        {
            return name == MainPeakName;
        }
    }
}
