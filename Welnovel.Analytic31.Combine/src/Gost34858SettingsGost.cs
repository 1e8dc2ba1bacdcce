/*
 * Plain settings holder for input data text, concentration type, units and rounding text.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost34858SettingsGost
    {
        public string InputData;
        public Gost34858ConcType Conc;
        public ConcUnit Units;
        public string Round;
    }
}
