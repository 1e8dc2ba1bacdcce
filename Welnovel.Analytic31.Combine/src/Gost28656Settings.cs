/*
 * Groups calculation options as mutable public fields with no defaults of their own, so strings
 * stay null and flags false until a caller sets them.
 */
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost28656Settings
    {
        public string Round;
        public Gost28656ConcType ConcType;
        public ConcUnit ConcUnit;
        public string DensityTemperature;
        public string PressureTemperature;
        public bool ShowHydrocarbons;
        public bool Normalization;
        public string RefFile;
        public bool NoCalcDensity;
    }
}
