/*
 * Holds one repeatability row comparing two chromatograms, all as strings: the group name, volume
 * and mass percents from each chromatogram, their difference, and the separate rMass and RMass
 * values, which C# treats as two properties.
 */
namespace Welnovel.Analytic31.Combine.Calculations {
    public class RepTable {
        public string Chromatogram1 { get; set; }
        
        public string Chromatogram2 {get; set; }
       
        public string GroupName {get; set; }
       
        public string VolumePercents1 { get; set; }

        public string VolumePercents2 { get; set; }

        public string MassPercents1 { get; set; }
      
        public string MassPercents2 { get; set; }

        public string Difference { get; set; }
      
        public string rMass { get; set; }
       
        public string RMass { get; set; }
    }
}
