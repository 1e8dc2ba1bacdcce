/*
 * Yields seven fixed division coefficients in a fixed order, from 1 down to 0.118; each
 * enumeration restarts the iterator and produces the same values.
 */
using System.Collections.Generic;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    public static class DivisionCoefficients
    {
        public static IEnumerable<double> Items
        {
            get
            {
                yield return 1;
                yield return 0.94;
                yield return 0.84;
                yield return 0.82;
                yield return 0.15;
                yield return 0.122;
                yield return 0.118;
            }
        }
    }
}
