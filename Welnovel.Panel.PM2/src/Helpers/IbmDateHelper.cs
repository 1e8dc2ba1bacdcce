/*
 * Encodes a DateTime as a packed 16-bit date, and as a 6-byte block holding the minutes of the
 * day, that date and a check word derived from both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.PM2.Helpers
{
    internal static class IbmDateHelper
    {       
       
        public static ushort GetDate(DateTime dateTime)
        {
            ushort result = 0;
            try
            {
                // Bit layout: bits 9-15 hold the years since 1980, bits 5-8 the month and bits 0-4
                // the day.
                result = (ushort)((((dateTime.Year - 1980) << 9) | (dateTime.Month << 5) | (dateTime.Day)));
            }
            catch (Exception ex)
            {
                EventsLogger.Error("IbmDateHelper", ex, "{C6C8CBED-1885-46F5-80AA-16B2CCED7748}");
            }
            return result;
        }

        public static byte[] GetDateBytes(DateTime dateTime)
        {
            var shortDate = GetDate(dateTime);
            // Minutes since midnight, rounded, so the value lies in 0..1440.
            var timeOfDate = (ushort)Math.Round(dateTime.TimeOfDay.TotalMinutes);
            // The check word XORs shifted copies of the minutes and the date with a fixed
            // constant. The cast truncates the int intermediates to 16 bits.
            var clockSum = (ushort)((((timeOfDate << 3) ^ (timeOfDate >> 2)) ^ (shortDate << 1) ^ (shortDate >> 3)) ^ 0xDEAD);
            var datesBytes = new List<byte>();
            
            // Each value's bytes are reversed from BitConverter's machine order, which gives
            // big-endian on little-endian hosts. The order is minutes, date, then check word.
            datesBytes.AddRange(BitConverter.GetBytes(timeOfDate).Reverse().ToArray());
            datesBytes.AddRange(BitConverter.GetBytes(shortDate).Reverse().ToArray());
            datesBytes.AddRange(BitConverter.GetBytes(clockSum).Reverse().ToArray());

            return datesBytes.ToArray();
        }       
    }
}
