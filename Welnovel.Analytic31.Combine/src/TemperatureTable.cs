/*
 * Pairs a percent label with mass and volume values and their formatted strings.
 */
namespace Welnovel.Analytic31.Combine.Calculations {
    public class TemperatureTable {
        public string Percents { get; set; }

        public double ByMass { get; set; }
     	
        public double ByVolume { get; set; }

        public string OutputByMass { get; set; }

        public string OutputByVolume { get; set; }
    }
}
