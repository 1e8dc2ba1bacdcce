/*
 * Holds one calibration point as a value type whose properties can only be set through the
 * constructor: a response on X, a quantity on Y, and a concentration with its uncertainty.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Quantitation.Process
{
    public struct CalPoint
    {
        public double X { get; private set; }
        public double Y { get; private set; }
        public DeltaValue Concentration { get; private set; }
        /// <summary>
        /// Maps response to X and quantity to Y; `: this()` initializes the struct's fields before
        /// the properties are assigned.
        /// </summary>
        public CalPoint(double response, double quantity, DeltaValue concentration)
            : this()
        {
            X = response;
            Y = quantity;
            Concentration = concentration;
        }
    }
}
