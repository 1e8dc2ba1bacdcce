/*
 * Tolerance-based double comparisons plus rounding and formatting by significant digits.
 * Pow10Helper turns a digit count into the number of decimal places to keep, RoundHelper rounds at
 * that place, and ToStringHelper prints exactly that many decimals, so the string matches the
 * rounded number. The value-and-error overload rounds the error first and then the value to the
 * error's last decimal place; DigitFormat's ErrorRound mode calls it with two digits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Welnovel.Controls.Common
{
  public static class NumericExtension
  {
    private const double Precision = 1e-15;
    /// <summary>
    /// Relative tolerance: the gap must be within precision times the larger magnitude, e.g. 1e6
    /// and 1e6 + 1e-10 are equal since the bound is 1e-9. Against 0 the bound is |x| times
    /// precision, so with precision below 1 only an exact zero counts.
    /// </summary>
    public static bool IsEqual(this double thisValue, double value, double precision = Precision)
    {
      return Math.Abs(thisValue - value) <= System.Math.Max(Math.Abs(thisValue), Math.Abs(value)) * precision;
    }

    public static bool IsZero(this double thisValue, double precision = Precision)
    {
      return IsEqual(thisValue, 0, precision);
    }

    public static bool IsGreaterThan(this double thisValue, double value, double precision = Precision)
    {
      return (thisValue > value) && !IsEqual(thisValue, value, precision);
    }

    public static bool IsLessThan(this double thisValue, double value, double precision = Precision)
    {
      return (thisValue < value) && !IsEqual(thisValue, value, precision);
    }

    public static bool IsGreaterThanOrEqual(this double thisValue, double value, double precision = Precision)
    {
      return (thisValue > value) || IsEqual(thisValue, value, precision);
    }

    public static bool IsLessThanOrEqual(this double thisValue, double value, double precision = Precision)
    {
      return (thisValue < value) || IsEqual(thisValue, value, precision);
    }

    /// <summary>
    /// Decimal places that leave significantDigits digits: 0.0123 with 2 gives 1 - (-2) = 3, and
    /// 1234 with 2 gives 1 - 3 = -2, i.e. rounding to hundreds; zero yields significantDigits - 1.
    /// </summary>
    private static int Pow10Helper(double value, int significantDigits)
    {
      return IsZero(value, Precision) ? significantDigits - 1 : significantDigits - 1 - (int)Math.Floor(Math.Log10(Math.Abs(value)));
    }

    /// <summary>
    /// A negative pow10 rounds left of the point, e.g. 1234 at -2 becomes 1200; NaN and infinities
    /// come back unchanged.
    /// </summary>
    public static double RoundHelper(double value, int pow10)
    {
      if (double.IsNaN(value) || double.IsInfinity(value))
      {
        return value;
      }

      var pow = Math.Pow(10, pow10);
      var pow2 = pow * 1000000;

      // The first pass rounds six places further out than the target, away from zero, before the
      // final rounding at pow10.
      value = Math.Round(value * pow2, MidpointRounding.AwayFromZero) / pow2;
      return Math.Round(value * pow, MidpointRounding.AwayFromZero) / pow;
    }

    private static string ToStringHelper(double round, int pow10, IFormatProvider provider)
    {
      provider = provider ?? NumberFormatInfo.CurrentInfo;
      // Prints pow10 decimals, or none when pow10 is zero or negative; a null provider means the
      // current culture.
      return pow10 <= 0 ? round.ToString("F0", provider) : round.ToString("F" + pow10, provider);
    }

    /// <summary>
    /// Example: 1234.5 with 3 digits gives pow10 -1 and returns 1230.
    /// </summary>
    public static double Round(this double value, int significantDigits)
    {
      return RoundHelper(value, Pow10Helper(value, significantDigits));
    }

    private static readonly Dictionary<int, string> EFormatDictionary = new Dictionary<int, string>();

    /// <summary>
    /// The count includes the leading digit: 1 gives "0e+00", 3 gives "0.00e+00", and below 1 the
    /// standard "e"; results are cached in a static dictionary.
    /// </summary>
    private static string GetEFormat(int significantDigits)
    {
      string eFormat = "e";
      if (!EFormatDictionary.ContainsKey(significantDigits))
      {
        if (significantDigits == 1)
        {
          eFormat = "0e+00";
        }
        else if (significantDigits > 1)
        {
          eFormat = "0." + new string('0', significantDigits - 1) + "e+00";
        }

        EFormatDictionary.Add(significantDigits, eFormat);
      }

      return EFormatDictionary[significantDigits];
    }

    public static string ToString(this double value, int significantDigits, IFormatProvider provider = null, bool useE = false)
    {
      // With useE the GetEFormat pattern is used; counts of zero or below skip rounding and print
      // the plain value with the provider.
      if (useE || significantDigits < 1)
      {
        string eFormat = GetEFormat(significantDigits);
        if (significantDigits <= 0)
        {
          return value.ToString(provider);    
        }

        return value.ToString(eFormat, provider);
      }

      value = Round(value, significantDigits);
      // pow10 is recomputed from the rounded value because rounding can add a digit: 9.96 with 2
      // digits rounds to 10, which then prints as "10" rather than "10.0".
      return ToStringHelper(value, Pow10Helper(value, significantDigits), provider);
    }

    public static string ToString(double value, double error, int significantDigits, IFormatProvider provider = null)
    {
      // A zero error falls back to significant-digit formatting of the value alone.
      if (IsZero(error, Precision))
      {
        return ToString(value, significantDigits, provider);
      }

      double roundedError = error.Round(significantDigits);
      int pow10 = Pow10Helper(roundedError, significantDigits);

      // Example: 12.3456 ± 0.0123 with 2 digits rounds the error to 0.012, giving pow10 3 and
      // "12.346 ± 0.012".
      double roundedValue = RoundHelper(value, pow10);
      
      return string.Format("{0} ± {1}", ToStringHelper(roundedValue, pow10, provider), ToStringHelper(roundedError, pow10, provider));
    }
  }
}
