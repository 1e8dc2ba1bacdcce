/*
 * Keeps only letters, digits, punctuation and whitespace characters of a serial. For example,
 * "A1\0+B" becomes "A1B", because '\0' is a control character and '+' is a math symbol.
 */
using System;
using System.Linq;

namespace Welnovel.Panel.PM2.Helpers
{
    internal static class SerialCorrector
    {
        public static string CorrectSerial(this string serial)
        {
           return serial.Where(chr => char.IsLetterOrDigit(chr) || char.IsPunctuation(chr) || char.IsWhiteSpace(chr))
                .Aggregate(string.Empty, (current, chr) => current + chr.ToString());
        }
    }
}
