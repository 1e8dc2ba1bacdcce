/*
 * Converts between DateTime values and the compact ANDI timestamp text: digits for date and time,
 * followed by a UTC offset without a colon.
 */
using System;
using System.Globalization;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
	public static class AndiHelper
		{
			public static string DateTimeToANDI(string dateTime)
			{
				try
				{
					// Convert.ToDateTime parses with the current culture, and any failure gives an
					// empty string instead of an exception.
					return DateTimeToANDI(Convert.ToDateTime(dateTime));
				}
				catch (Exception)
				{
					return "";
				}
			}

			public static string DateTimeToANDI(DateTime dateTime)
			{
				var andi = dateTime.ToString("yyyyMMddHHmmsszzz");
        // For example, an offset of +03:00 is written as +0300.
        return andi.Remove(andi.IndexOf(':'), 1);	// ":" - недопустимый символ, убираем его
			}

			public static DateTime ANDItoDateTime(string andi)
			{
				const string andiFormat = "yyyyMMddHHmmsszzz";
        if (!DateTime.TryParseExact(andi, andiFormat, CultureInfo.InvariantCulture,
					DateTimeStyles.None, out var dt))
				{
					// If the text does not parse, the current local time is returned rather than
					// an exception.
					return DateTime.Now;
				}

				return dt;
			}
		}
}
