/*
 * Rounds numbers and compares them after rounding. The comparisons go through a RoundRule, and
 * Equal allows a gap of 1e-9. SdRound keeps a given count of significant digits, while the
 * uncertainty helpers pick a decimal count from the size of the value and then drop trailing
 * zeros.
 */
using System.Reflection;using System.ComponentModel;

namespace Welnovel.Analytic31.Combine.Calculations
{
    internal static class RoundComparer
    {
        public static bool LessOrEqual(RoundRule roundRule, double numebr1, double number2)
        {
            // NaN on either side counts as passing, so a missing value does not fail the check.
            if (double.IsNaN(numebr1) || double.IsNaN(number2)) return true;
            return roundRule.Round(numebr1) <= roundRule.Round(number2);
        }

        public static bool MoreOrEqual(RoundRule roundRule, double numebr1, double number2)
        {
            if (double.IsNaN(numebr1) || double.IsNaN(number2)) return true;
            return roundRule.Round(numebr1) >= roundRule.Round(number2);
        }

        /// <summary>
        /// Rounds to roundLen significant digits, half away from zero; NaN, infinities and values
        /// within 1e-9 of zero come back as given, and negative values are rounded by magnitude.
        /// </summary>
        internal static double SdRound(double number, int roundLen)
        {
            if (double.IsNaN(number) || double.IsInfinity(number) || System.Math.Abs(number) < 1.0e-09) return number;
            if (number < 0) return -SdRound(-number, roundLen);
            number = System.Math.Abs(number);
            int floor = (int)System.Math.Floor(System.Math.Log10(number));
            // When the digits to keep reach the decimal point or past it, ordinary decimal rounding does
            // the job. For 0.012345 with roundLen 2 that gives 3 decimals, so 0.012. Decimals are
            // capped at 15, the most Math.Round accepts.
            if (floor + 1 <= roundLen)
            {
                // For 123.456 with roundLen 3, floor is 2, so no decimals are kept and the result
                // is 123.
                int roundLenLeft = roundLen - floor - 1;
                if (roundLenLeft > 15) roundLenLeft = 15;
                return RoundAwayFromZero(number, roundLenLeft);
            }

            // Otherwise the integer part is kept one power of ten at a time and the fraction is
            // ignored: 12567 with roundLen 2 keeps 10000 and 2000, and the remainder 567 is at
            // least 500, giving 13000.
            double result = 0;
            int integerPart = (int)System.Math.Floor(number);
            int significantDigits = floor - roundLen + 1;
            int partNumber = 0;
            for (int i = floor; i >= significantDigits; i--)
            {
                partNumber = (int)System.Math.Pow(10, i);
                int curIntegerPart = integerPart / partNumber * partNumber;
                result += curIntegerPart;
                integerPart -= curIntegerPart;
            }
            if (integerPart >= partNumber / 2.0) result += partNumber;
            return result;
        }

        internal static double RoundAwayFromZero(double number, int roundLen)
        {
            return System.Math.Round(number, roundLen, System.MidpointRounding.AwayFromZero);
        }

        public static bool LessOrEqualUncertsOnlySecond(double number1, double number2)
        {
            double second = RoundAwayFromZero(number2, UncertRoundLenFint(number2));
            return number1 <= second;
        }

        internal static double UncertRoundFint(double number)
        {
            return RoundAwayFromZero(number, UncertRoundLenFint(number));
        }

        internal static int UncertRoundLenFint(double number)
        {
            // The starting length is the first i up to 7 for which the number is at least 3 /
            // 10^i, so 0.05 gives 2 and 0.025 gives 3; values of 3 or more, and non-positive
            // values, give 0.
            int minLength = UnsertRoundLen(number);
            string numberStr = RoundStr(number, minLength);
            if (numberStr.Length < 3) return minLength;
            // Trailing zeros are dropped unless they follow a 1 or a 2: 0.0298 starts at 3
            // decimals as 0.030 and ends at 2 as 0.03, while 0.0199 stays 0.020. The separator
            // test uses the current culture.
            while (numberStr.EndsWith("0") && 
                    numberStr[numberStr.Length - 2] != '1' &&
                    numberStr[numberStr.Length - 2] != '2' &&
                    numberStr.Contains(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) &&
                    minLength > 0)
            {
                minLength--;
                numberStr = RoundStr(number, minLength);
            }       
            return minLength;
        }

        public static int UnsertRoundLen(double number)
        {
            for (int i = 0; i < 8; i++)
            {
                if (number >= 3/System.Math.Pow(10, i)) return i;
            }
            return 0;
        }

        public static string RoundStr(double number, int length)
        {
            // NaN prints as "-"; any other value is rounded half away from zero and shown with
            // exactly length decimals in the current culture.
            return double.IsNaN(number) ? "-" : RoundAwayFromZero(number, length).ToString("f" + length.ToString());
        }

        public static bool Equal(RoundRule roundRule, double number1, double number2)
        {
            return System.Math.Abs(roundRule.Round(number1) - roundRule.Round(number2)) < 1.0e-09;
        }
    }
}
