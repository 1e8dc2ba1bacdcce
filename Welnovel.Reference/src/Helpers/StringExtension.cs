/*
 * Parses loosely formatted text into nullable numbers and dates. Each parser tries the invariant
 * culture before the current one and returns null when neither succeeds. Names are compared
 * through a trimmed, upper-cased form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Welnovel.Reference.Helpers
{
  public static class StringExtension
  {
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:Specify IFormatProvider", Justification = "Not supported in .NET 3.5")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1306:SetLocaleForDataTypes", Justification = "Not supported in .NET 3.5")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1307:Specify StringComparison for clarity", Justification = "Not supported in .NET 3.5")]
    [System.ComponentModel.Localizable(false)]
    internal static string TrimEx(this string value)
    {
      // Null stays null; besides trimming, every backspace character is removed.
      return value == null ? null : value.Trim().Replace("\b", string.Empty);
    }

    public static double? AsDouble(this string value)
    {     
      value = value.TrimEx();
      double number;
      // The invariant culture is tried first, so "2.5" reads as 2.5 even where the current culture
      // writes "2,5"; a null or empty text fails both and gives null.
      if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
          && !double.TryParse(value, out number))
      {
        return null;
      }
      return number;
    }

    
    public static int? AsInteger(this string value)
    {
      value = value.TrimEx();
      int number;
      if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)
          && !int.TryParse(value, out number))
      {
        return null;
      }
      return number;
    }
    
    public static DateTime? AsDateTime(this string value)
    {
      value = value.TrimEx();
      DateTime dateTime;
      // AssumeLocal marks a text without a time zone as local time.
      if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dateTime) 
        && !DateTime.TryParse(value, out dateTime))
      {
        return null;
      }
      return dateTime;
    }

    /// <summary>
    /// The form in which names are compared: trimmed and upper-cased, so "co2 " and "CO2" are synonyms.
    /// </summary>
    public static string ToSynonym(this string value)
    {
      return (value.TrimEx() ?? string.Empty).ToUpperInvariant();
    }

    public static bool IsContains(this IEnumerable<string> values, string value)
    {
      var synonym = value.ToSynonym();
      // A null entry or value becomes an empty synonym, so it matches blank entries.
      return values.Any(v => v.ToSynonym() == synonym);
    }

    public static IEnumerable<string> Duplicates(this IEnumerable<string> values)
    {
      // Unlike IsContains, grouping is exact and case-sensitive; each repeated text is returned
      // once, and lazily.
      return values.GroupBy(v => v).Where(g => g.Skip(1).Any()).Select(g => g.Key);
    }

    public static string ToSeparated(this IEnumerable<string> values, string separator = ", ")
    {
      // Null entries are joined as empty texts.
      return string.Join(separator, values);
    }
  }
}
