/*
 * A rule holding a snapshot of mass ranges plus a classic-mode scan count, tagged with the
 * ignore-segment kind.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.ChannelBuilder.RangeClasses;

namespace Welnovel.A4MSD.ChannelBuilder.BuilderClasses
{
    public class IgnoreSegmentRule : BuilderRule
    {
        public IgnoreSegmentRule(short numScanInClassicMode, IEnumerable<Range> ranges)
        {
            // The sequence is enumerated once, here, and copied into an array.
            Ranges = ranges.ToArray();

            NumScanInClassicMode = numScanInClassicMode;
            RuleType = RuleTypes.IgnoreSegment;
        }

        public Range[] Ranges { get; private set; }

        public short NumScanInClassicMode { get; private set; }
    }
}
