/*
 * Bundles everything a DHA report needs into one object with no logic. It holds chromatogram
 * descriptions and the calculated chromatograms, common information, and the composition, average,
 * temperature, fraction, hydrocarbon, oxygenate, repeatability and octane tables. It also holds
 * peak lists, messages, header data and an index value. The two constructors fill different
 * subsets of properties and leave the rest null, so consumers must check which parts exist. Lists
 * are stored by reference, so later changes made by the caller show up in the report.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations {
    public class ReportObjectDha {
        /// <summary>
        /// Fills only the chromatogram lists, common information, percent tables, oxygenates, the
        /// two fatal error fields and DataMainChrom. Every other property stays null, including
        /// CarbHydrNumber.
        /// </summary>
        public ReportObjectDha(List<ChromatogramsForReport> reportChroms, 
            List<Chromatogram.Model.Chromatogram> calcChroms, 
            CommonInformation reportCommonInformation,
            List<List<PercTable>> reportAllPercTables, 
            List<OxygenatesTable> reportOxygenatesTable, 
            string fatalErrorMessage, 
            List<string> fatalErrorHexenMessages, 
            MainChrom dataMainChrom) {
            ReportChroms = reportChroms;
            CalcChroms = calcChroms;
            ReportCommonInformation = reportCommonInformation;
            ReportAllPercTables = reportAllPercTables;
            ReportOxygenatesTable = reportOxygenatesTable;
            FatalErrorMessage = fatalErrorMessage;
            FatalErrorHexenMessages = fatalErrorHexenMessages;
            DataMainChrom = dataMainChrom;
        }

        /// <summary>
        /// Fills every property except FatalErrorMessage, FatalErrorHexenMessages and ResultPath,
        /// which stay null. CarbHydrNumber starts as an empty list.
        /// </summary>
        public ReportObjectDha(List<ChromatogramsForReport> reportChroms, 
            List<Chromatogram.Model.Chromatogram> calcChroms,
            CommonInformation reportCommonInformation,
            List<List<PercTable>> reportAllPercTables,
            List<AveragesTable> reportAverageTable, 
            List<TemperatureTable> reportTemperatureTable,
            List<FractionCompositionTable> reportFractionCompositionTable,
            List<HydrocarbonContentGroup> reportHydrocarbonContentGroup,
            List<OxygenatesTable> reportOxygenatesTable,
            List<RepTable> reportRepTable,
            List<OctaneNumberTable> reportOctaneNumberTable,
            HydrocarbonRatios reportHydrocarbonRatiosTable,
            List<PeaksForReport> peaksForReport,
            List<PeaksForReport> groupPeaksForReport,
            string noInBaseIdenWelnovelAnalyticMessage, 
            string kmetMessage, 
            string noPeaksHandbookMessage,
            string repeatedPeaksMessage,
            MainChrom dataMainChrom,
            double pmIndex,
            List<string> repeatPeaksStr,
            List<DhaAveragePeakWrapper> peaksForSending) {
            ReportChroms = reportChroms;
            CalcChroms = calcChroms;
            ReportCommonInformation = reportCommonInformation;
            ReportAllPercTables = reportAllPercTables;
            ReportAverageTable = reportAverageTable;
            ReportTemperatureTable = reportTemperatureTable;
            ReportFractionCompositionTable = reportFractionCompositionTable;
            ReportHydrocarbonContentGroup = reportHydrocarbonContentGroup;
            ReportOxygenatesTable = reportOxygenatesTable;
            ReportRepTable = reportRepTable;
            ReportOctaneNumberTable = reportOctaneNumberTable;
            ReportHydrocarbonRatiosTable = reportHydrocarbonRatiosTable;
            PeaksForReport = peaksForReport;
            GroupPeaksForReport = groupPeaksForReport;
            NoInBaseIdenWelnovelAnalyticMessage = noInBaseIdenWelnovelAnalyticMessage;
            KmetMessage = kmetMessage;
            NoPeaksHandbookMessage = noPeaksHandbookMessage;
            RepeatedPeaksMessage = repeatedPeaksMessage;
            DataMainChrom = dataMainChrom;
            PmIndex = pmIndex;
            RepeatPeaksStr = repeatPeaksStr;
            PeaksForSending = peaksForSending;
            // CarbHydrNumber has no parameter, so it starts empty here and callers can add to it
            // directly. Under the other constructor it stays null.
            CarbHydrNumber = new List<double>();
        }

        /// <summary>
        /// This list exists only when the full constructor was used, so code handling both cases
        /// must check it for null.
        /// </summary>
        public List<double> CarbHydrNumber { get; set; }

        public List<Chromatogram.Model.Chromatogram> CalcChroms { get; set; }

        public List<DhaAveragePeakWrapper> PeaksForSending { get; set; }

        public List<ChromatogramsForReport> ReportChroms { get; set; }

        public CommonInformation ReportCommonInformation { get; set; }

        /// <summary>
        /// Stored as a list of PercTable lists. Each inner list is kept exactly as the caller built
        /// it.
        /// </summary>
        public List<List<PercTable>> ReportAllPercTables { get; set; }

        public List<AveragesTable> ReportAverageTable { get; set; }

        public List<TemperatureTable> ReportTemperatureTable { get; set; }

        public List<FractionCompositionTable> ReportFractionCompositionTable { get; set; }

        public List<HydrocarbonContentGroup> ReportHydrocarbonContentGroup { get; set; }

        public List<OxygenatesTable> ReportOxygenatesTable { get; set; }

        public HydrocarbonRatios ReportHydrocarbonRatiosTable { get; set; }

        public List<RepTable> ReportRepTable { get; set; }

        public List<OctaneNumberTable> ReportOctaneNumberTable { get; set; }

        public List<PeaksForReport> PeaksForReport { get; set; }

        public List<PeaksForReport> GroupPeaksForReport { get; set; }

        public string FatalErrorMessage { get; set; }

        public List<string> FatalErrorHexenMessages { get; set; }

        public string NoInBaseIdenWelnovelAnalyticMessage { get; set; }

        public string KmetMessage { get; set; }

        public string NoPeaksHandbookMessage { get; set; }

        public string RepeatedPeaksMessage { get; set; }

        /// <summary>
        /// Neither constructor sets this property, so it stays null until a caller assigns it after
        /// construction.
        /// </summary>
        public string ResultPath { get; set; }

        /// <summary>
        /// The internal setter means only code in this assembly can replace DataMainChrom after
        /// construction. Other code must pass it through a constructor.
        /// </summary>
        public MainChrom DataMainChrom { get; internal set; }

        public double PmIndex { get; set; }

        public List<string> RepeatPeaksStr { get; set; }
    }
}
