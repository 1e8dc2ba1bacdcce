/*
 * Turns a concentration and its uncertainty into display strings and gives the concentration as
 * many decimals as the uncertainty shows. The constructor does all the work and fills ConcString,
 * UncertString and DigitsConc. For example, an uncertainty of 0.02 with a concentration of 5.1
 * gives "0.020" and "5.100", with DigitsConc set to 3.
 */
using System;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost31371GSOValueRounded
    {
        public string ConcString { get; set; }
        public string UncertString { get; set; }

        public int DigitsConc { get; set; }

        /// <summary>
        /// A NaN input becomes "-". That string has no separator, so it counts as zero decimals.
        /// </summary>
        public Gost31371GSOValueRounded(double conc, double uncert)
        {
            ConcString = double.IsNaN(conc) ? "-" : conc.ToString();
            UncertString = double.IsNaN(uncert) ? "-" : uncert.ToString("0.############");
            // The log10 of a power of ten has no fractional part, and the same test on uncert/2
            // catches values such as 0.2 or 2. Either case adds one significant trailing zero.
            double floorUnc = Math.Log10(Math.Abs(uncert));
            bool isZeroRoundedUncert = NumericExtension.IsZero(floorUnc-(int)floorUnc, 1e-15);
            double floorUnc2 = Math.Log10(Math.Abs(uncert/2));
            bool isZeroRoundedUncert2 = NumericExtension.IsZero(floorUnc2-(int)floorUnc2, 1e-15);
            if (isZeroRoundedUncert || isZeroRoundedUncert2)
                if (!double.IsNaN(uncert) && !NumericExtension.IsZero(uncert, 1e-15))
                {
                    if (uncert < 1)
                    { 
                        UncertString += "0";
                    }
                    // The "0.####" format writes 1 and 2 with no decimals, so F1 turns them into
                    // one-decimal strings. Values such as 10 or 20 stay unchanged.
                    if (uncert == 1 || uncert == 2)
                        UncertString = uncert.ToString("F1");
                }

            // Commas are mapped to points first, so decimals are counted the same way whichever
            // separator the culture writes.
            var uncArray = UncertString.Replace(",", ".").Split('.');
            int lenDropZerosUnc = uncArray.Length==2? uncArray[1].Length : 0;
            var concArray = ConcString.Replace(",", ".").Split('.');
            int lenDropZerosConc = concArray.Length==2? concArray[1].Length : 0;
            DigitsConc = lenDropZerosConc;
            // The concentration is widened to the uncertainty's decimal count but never shortened.
            if (lenDropZerosUnc > lenDropZerosConc && !double.IsNaN(conc))
            {
                ConcString = conc.ToString("F" + lenDropZerosUnc);
                DigitsConc = lenDropZerosUnc;
            }
        }
    }
}
