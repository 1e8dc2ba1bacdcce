/*
 * Holds one oxygenate row: name, oxygen share, mass percent and oxygen mass as numbers, each with
 * its own output string.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    public class OxygenatesTable
    {
        public string Name {get; set;}

        public double OxygenShare {get; set;}
     	
        public double MassPerc {get; set;}
     	
        public double OxygenMass {get; set;}

        public string OxygenShareOutput {get; set;}

        public string MassPercOutput {get; set;}

        public string OxygenMassOutput {get; set;}
    }
}
