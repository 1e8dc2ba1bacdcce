/*
 * Holds the values for one report row about a biological-liquid sample: the patient, clinic and
 * doctor details, the sample and analysis dates, and the component's time, area and concentration
 * figures. It has no logic. Number fields start at 0 and text fields start as null until a caller
 * sets them.
 */
namespace Welnovel.Chromatogram.Report2.Sections
{
    public class BioliquidResult 
    {
        public string СontrolledComponent { get; set; }
        public string Clinic { get; set; }
        public string DoctorDest { get; set; }
        public string ClinicDest { get; set; }
        public string BioliquidType { get; set; }
        public string Patient { get; set; }
        public string PatientBirth { get; set; }
        public string BioliquidName { get; set; }
        public double BioliquidFactor { get; set; }
        public string ReportPath { get; set; }
        public string Name { get; set; }
        public double Number { get; set; }
        public double Time { get; set; }
        public double Area { get; set; }
        public double Conc { get; set; }
        public double ConcAverge { get; set; }
        public double Convergence { get; set; }
        public string ConvergenceStandart { get; set; }
        public string SamplingDate { get; set; }
        public string AnalysisDate { get; set; }
        public string Doctor { get; set; }
        public string Laborant { get; set; }
    }
}
