/*
 * Holds the text header fields of a report's main chromatogram. These are protocol, laboratory,
 * sample, analysis, selection and calculation dates, selection place, operator, comments, program
 * and project. All dates are plain strings.
 */
namespace Welnovel.Analytic31.Combine.Calculations {
    public class MainChrom {
        public string Protocol { get; set; }

        public string Laboratory { get; set; }

        public string Sample { get; set; }
      
        public string AnalysisDate { get; set; }

        public string SelectionDate { get; set; }

        public string SelectionPlace { get; set; }
      
        public string CalculateDate { get; set; }
      
        public string Operator { get; set; }

        public string Comments { get; set; }

        public string Program { get; set; }

        public string Project { get; set; }
    }
}
