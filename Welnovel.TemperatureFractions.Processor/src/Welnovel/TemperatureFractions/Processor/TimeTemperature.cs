/*
 * Pairs a time with its temperature as a plain data holder.
 */
namespace Welnovel.TemperatureFractions.Processor
{
    internal class TimeTemperature
    {
        public double Time { get; set; }
        public double Temperature { get; set; }
    }
}
