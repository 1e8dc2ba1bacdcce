/*
 * Holds one group row of averaged properties. Molecular mass, two relative densities and saturated
 * vapour pressure are stored as numbers, each paired with an Output string for display.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    public class AveragesTable
    {
        public string Group {get; set;}

        public double MolecularMass {get; set;}
     	
        public double RelativeDensity420 {get; set;}
     	
        public double RelativeDensity1515 {get; set;}
     	
        public double SaturatedVapourPressure {get; set;}

        public string OutputMolecularMass {get; set;}

        public string OutputRelativeDensity420 {get; set;}

        public string OutputRelativeDensity1515 {get; set;}

        public string OutputSaturatedVapourPressure {get; set;}
    }
}
