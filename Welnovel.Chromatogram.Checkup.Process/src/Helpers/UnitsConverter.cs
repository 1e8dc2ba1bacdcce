/*
 * Converts pressures between kilopascals and millimetres of mercury using 101.325 kPa = 760 mmHg,
 * so 101.325 kPa gives 760.
 */
namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    public static class UnitsConverter
    {
        public static double ToMmHgSt(this double kPa)
        {
            return kPa*760/101.325;
        }

        public static double TokPa(this double mmRtSt)
        {
            return mmRtSt/760*101.325;
        }
    }
  
}
