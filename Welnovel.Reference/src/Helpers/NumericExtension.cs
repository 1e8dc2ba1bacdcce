using System;
using System.Globalization;

namespace Welnovel.Reference.Helpers
{
  public static class NumericExtension
  {
    private const double Precision = 1e-15;

    /// <summary>
    ///   Simple floating comparison of two values relative to the larger magnitude of both values
    ///   using <paramref name="precision"/>.
    /// </summary>
    /// 
    /// <returns>True if both values are considered the same value.</returns>
    public static bool IsEqual(this double thisValue, double value, double precision = Precision)
    {
      // The tolerance is relative, e.g. 1e6 and 1e6 + 1e-10 are equal. NaN is never equal to
      // anything.
      return Math.Abs(thisValue - value) <= Math.Max(Math.Abs(thisValue), Math.Abs(value))*precision;
    }

    /// <summary>
    ///    Returns true if <paramref name="thisValue" /> is equal zero.
    /// </summary>
    public static bool IsZero(this double thisValue, double precision = Precision)
    {
      // The tolerance scales with the larger magnitude, which is |thisValue| when comparing to 0.
      // With any precision below 1, this is therefore true only for exactly 0 or -0.
      return thisValue.IsEqual(0, precision);
    }

    /// <summary>
    /// Returns true if <paramref name="thisValue" /> is greater than <paramref name="value" />
    /// regarding floating point imprecision
    /// </summary>
    public static bool IsGreaterThan(this double thisValue, double value, double precision = Precision)
    {
      return (thisValue > value) && !thisValue.IsEqual(value, precision);
    }

    /// <summary>
    /// Returns true if <paramref name="thisValue" /> is less than <paramref name="value" />
    /// regarding floating point imprecision
    /// </summary>
    public static bool IsLessThan(this double thisValue, double value, double precision = Precision)
    {
      return (thisValue < value) && !thisValue.IsEqual(value, precision);
    }

    /// <summary>
    /// Returns true if <paramref name="thisValue" /> is greater than <paramref name="value" /> 
    /// or equal regarding floating point imprecision
    /// </summary>
    public static bool IsGreaterThanOrEqual(this double thisValue, double value, double precision = Precision)
    {
      return (thisValue > value) || thisValue.IsEqual(value, precision);
    }

    /// <summary>
    /// Returns true if <paramref name="thisValue" /> is less than <paramref name="value" />
    /// or equal regarding floating point imprecision
    /// </summary>
    public static bool IsLessThanOrEqual(this double thisValue, double value, double precision = Precision)
    {
      return (thisValue < value) || thisValue.IsEqual(value, precision);
    }

    /// <summary>
    /// Helper functions for rounding- calculates the required power of 10 to get 
    /// the requested amount of <paramref name="significantDigits"/>
    /// </summary>
    /// <returns>The power of 10 that is to applied to <paramref name="value"/></returns>
    private static int Pow10Helper(double value, int significantDigits)
    {
      // The result is the number of decimals to keep and is negative for rounding to tens or more.
      // For example, 1234.5 at 3 digits gives 3-1-3 = -1, so 1230; 0.01234 at 2 digits gives 1+2 =
      // 3, so 0.012.
      return value.IsZero(Precision) ? significantDigits - 1 : significantDigits - 1 - (int) Math.Floor(Math.Log10(Math.Abs(value)));
    }

    /// <summary>
    /// Helper function for rounding.
    /// </summary>
    /// <param name="pow10">The power of 10 return by Pow10Helper</param>
    public static double RoundHelper(double value, int pow10)
    {
      // NaN and infinities pass through unchanged.
      if (Double.IsNaN(value) || Double.IsInfinity(value))
      {
        return value;
      }
      // The first pass rounds at six extra decimals so that values a hair off a midpoint count as
      // the midpoint in the final AwayFromZero rounding.
      const double precision = 1e6;
      var multi = Math.Pow(10, pow10);
      var adjust = multi * precision;

      value = Math.Round(value * adjust, MidpointRounding.AwayFromZero) / adjust;
      return Math.Round(value * multi, MidpointRounding.AwayFromZero) / multi;
    }

    private static string ToStringHelper(double round, int pow10, IFormatProvider provider)
    {
      if (provider == null)
      {
        provider = NumberFormatInfo.CurrentInfo;
      }
      // The "F" format needs a non-negative digit count, so a negative pow10 prints no decimals. A
      // null provider means the current culture.
      return pow10 > 0 ? round.ToString("F"+pow10, provider) : round.ToString("F0", provider);
    }

    /// <summary>
    /// Rounds the <see param="value"/> to <see param="significantDigits"/> digits.
    /// Notes: Prepend zeros of doubles less then 1 doesn't count to the significant digits!
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="significantDigits">The significant digits.</param>
    public static double Round(this double value, int significantDigits)
    {
      return RoundHelper(value, Pow10Helper(value, significantDigits));
    }

    /// <summary>
    /// Rounds <see param="value"/> to <see param="significantDigits"/> digits 
    /// and returns this string.
    /// </summary>
    public static string ToString(this double value, int significantDigits, IFormatProvider provider=null)
    {
      value = value.Round(significantDigits);
      // The exponent is recomputed from the rounded value because rounding can add a digit: 9.96
      // at 2 digits becomes 10 and prints "10", not "10.0".
      return ToStringHelper(value, Pow10Helper(value, significantDigits), provider);
    }
  }
}
