/*
 * Pairs a hydrocarbon ratio's name and numeric value with its output text.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    public class HydrocarbonRatio
    {
        public string Name { get; set; }
        public double Value { get; set; }
        public string OutputValue { get; set; }
    }
}
