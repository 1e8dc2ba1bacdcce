/*
 * Holds the descriptive text for one chromatogram in a report: number, operator, analysis date,
 * file, sample and comments.
 */
namespace Welnovel.Analytic31.Combine.Calculations {
    public class ChromatogramsForReport {
        public string ChromatogramNumber { get; set; }

        public string Operator { get; set; }

        public string AnalyseDate { get; set; }

        public string File { get; set; }

        public string Sample { get; set; }

        public string Comments { get; set; }
    }
}
