using System;
using System.Globalization;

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
      return value == null ? null : value.Trim().Replace("\b", string.Empty);
    }

    public static double? AsDouble(this string value)
    {     
      value = value.TrimEx();
      double number;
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
      if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dateTime) 
        && !DateTime.TryParse(value, out dateTime))
      {
        return null;
      }
      return dateTime;
    }
  }
}
