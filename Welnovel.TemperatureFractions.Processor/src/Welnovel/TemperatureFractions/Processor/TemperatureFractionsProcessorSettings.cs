/*
 * Holds the processing settings: the first fraction's bounds, the temperature step, a tail string
 * and a reference package.
 */
using Welnovel.Reference;

namespace Welnovel.TemperatureFractions.Processor
{
    public class TemperatureFractionsProcessorSettings
    {
        public double FirstFractionBegin { get; set; }

        public double FirstFractionEnd { get; set; }

        public double TemperatureStep { get; set; }

        public string Tail { get; set; }

        public ReferencePackage Reference { get; set; }

    }
}
