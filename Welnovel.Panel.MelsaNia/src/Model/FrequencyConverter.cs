/*
 * Converts Frequencyes members to numbers and back by removing every "F" from the member name,
 * then parsing or comparing the remaining text.
 */
using System;
using Welnovel.Panel.Common;
using System.Linq;

namespace Welnovel.Panel.MelsaNia.Model
{
    static class FrequencyConverter
    {
        public static uint GetFrequency(this Frequencyes freq)
        {
            // A member named F50 would give 50; any name not made of digits once "F" is removed
            // makes Parse throw.
            return UInt32.Parse(freq.ToString().Replace("F", ""));
        }

        public static Frequencyes GetFrequency(uint freq)
        {
            // With no matching member, FirstOrDefault returns default(Frequencyes), the zero
            // value.
            return Enum.GetValues(typeof(Frequencyes)).OfType<Frequencyes>().FirstOrDefault(value => value.ToString().Replace("F", "") == freq.ToString());
        }
    }
}
