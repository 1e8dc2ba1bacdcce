/*
 * Pairs a percent label with a temperature and its formatted string.
 */
namespace Welnovel.Analytic31.Combine.Calculations {
    public class FractionCompositionTable {
        public string Percents { get; set;}

        public double Temperature {get; set;}

        public string OutputTemperature {get; set;}
    }
}
