/*
 * Provides a fixed lookup table from an integer count to a coefficient, built on first access and
 * then shared by every later caller.
 */
using System.Collections.Generic;

namespace Welnovel.Chromatogram.Checkup.Process
{
    public static class Tables
    {
        /// <summary>
        /// Null until Anormals is first read.
        /// </summary>
        private static Dictionary<int, double> _anormals;

        public static Dictionary<int, double> Anormals
        {
            get
            {
                // Keys cover only 3 through 20, so indexing with any other count, such as 2 or 21,
                // throws KeyNotFoundException, while TryGetValue returns false. Values grow with
                // the key, from 1.15 at 3 to 2.56 at 20. Every read returns this same dictionary
                // instance, so a caller that adds or changes entries alters the table for all
                // callers.
                return _anormals ?? (_anormals = new Dictionary<int, double>
                                                     {
                                                         { 3, 1.15 },
                                                         { 4, 1.46 },
                                                         { 5, 1.67 },
                                                         { 6, 1.82 },
                                                         { 7, 1.94 },
                                                         { 8, 2.03 },
                                                         { 9, 2.11 },
                                                         { 10, 2.18 },
                                                         { 11, 2.23 },
                                                         { 12, 2.29 },
                                                         { 13, 2.33 },
                                                         { 14, 2.37 },
                                                         { 15, 2.41 },
                                                         { 16, 2.44 },
                                                         { 17, 2.48 },
                                                         { 18, 2.50 },
                                                         { 19, 2.53 },
                                                         { 20, 2.56 }
                                                     });
            }
        }
    }
}
