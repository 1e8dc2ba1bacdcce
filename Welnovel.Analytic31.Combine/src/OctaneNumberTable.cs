/*
 * Holds one group's research and motor method octane values, each with a formatted output string.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    public class OctaneNumberTable
    {
        public string Group { get; set;}

        public double ResearchMethod { get; set;}

        public double MotorMethod { get; set;}
     	
        public string OutputResearchMethod { get; set;}

        public string OutputMotorMethod { get; set;}
    }
}
