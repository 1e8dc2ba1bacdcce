/*
 * Holds one peak row for a report. It carries number, name, time, group and ComponentCn, plus
 * mass, volume and molar values with their formatted strings. It also records the source
 * chromatogram and date, the IsUnique and IsAttached flags, and a SortNumber for ordering.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    public class PeaksForReport
    {
        public string Number { get; set;}

        public string Name { get; set;}

        public string Time { get; set;}

        public string Group { get; set;}

        public int ComponentCn { get; set; }

        public double Mass { get; set;}

        public double Volume { get; set;}
        
        public double Molar { get; set;}
     	
        public string MassOutput { get; set;}

        public string VolumeOutput { get; set;}

        public string MolarOutput { get; set;}
     	
        public string ChromNum { get; set; }
     	
        public string Date { get; set; }

        public bool IsUnique { get; set; }

        public int SortNumber { get; set; }

        public bool IsAttached { get; set; }
    }
}
