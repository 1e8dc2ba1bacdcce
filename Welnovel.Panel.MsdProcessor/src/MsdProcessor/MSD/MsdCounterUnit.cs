/*
 * Pairs a unit's display name with a function that turns a TimeSpan into a whole number in that
 * unit.
 */
using System;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.MsdProcessor.MSD
{
    internal class MsdCounterUnit : IMsdCounterUnit
    {
        private readonly Func<TimeSpan, int> _convert;

        public MsdCounterUnit(string name, Func<TimeSpan, int> convert)
        {
            _convert = convert;
            Name = name;
        }

        public string Name { get; private set; }

        public int Convert(TimeSpan source)
        {
            // Calls the function given at construction as is, with no rounding or range check
            // added here.
            return _convert(source);
        }
    }
}
