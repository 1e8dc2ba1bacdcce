/*
 * Converts between TimeSpan and fractional years or months using average lengths: 365.25 days a
 * year and 365.25 / 12 = 30.4375 days a month. Example: 6 months is 182.625 days, and 730.5 days
 * is 2 years.
 */
using System;

namespace Welnovel.Msd.Communication.Helpers
{
    public static class TimeSpanExtension
    {
        private const double DaysPerYear = 365.25;
        
        private const double DaysPerMonth = 30.4375;
        
        public static TimeSpan FromYears(double value)
        {
            return TimeSpan.FromDays(DaysPerYear * value);
        }

        public static TimeSpan FromMonths(this double value)
        {
            return TimeSpan.FromDays(DaysPerMonth * value);
        }

        public static double TotalYears(this TimeSpan value)
        {
            return value.TotalDays / DaysPerYear;
        }

        public static double TotalMonths(this TimeSpan value)
        {
            return value.TotalDays / DaysPerMonth;
        }
    }
}
