/*
 * Provides the two display units. Each getter returns a new MsdCounterUnit.
 */
using System;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Panel.MsdProcessor.MSD
{
    internal static class MsdCountersUnits
    {
        public static MsdCounterUnit HoursUnit
        {
            // Rounds half away from zero, so 90 minutes (1.5 h) becomes 2 and 2.5 h becomes 3.
            get { return new MsdCounterUnit(Properties.Resources.MsdCountersUnits_HoursUnit, span => (int)Math.Round(span.TotalHours, MidpointRounding.AwayFromZero)); }
        }

        public static MsdCounterUnit MonthsUnit
        {
            get { return new MsdCounterUnit(Properties.Resources.MsdCountersUnits_MonthsUnit, span => (int)Math.Round(span.TotalMonths(), MidpointRounding.AwayFromZero)); }
        }
    }
}
