/*
 * Holds three double values as plain settable properties, without logic.
 */
namespace Welnovel.Panel.Common
{
    public class TuneDummy
    {
        public double EmissionCurrent { get; set; }

        public double DetectorGain { get; set; }

        public double CollisionEnergy { get; set; }
    }
}
