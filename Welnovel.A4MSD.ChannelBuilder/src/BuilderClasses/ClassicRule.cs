/*
 * A rule tied to one scan id, holding a fixed array of mass ranges.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.A4MSD.ChannelBuilder.RangeClasses;

namespace Welnovel.A4MSD.ChannelBuilder.BuilderClasses
{
    public class ClassicRule : BuilderRule
    {
        public ClassicRule(uint scanId, IEnumerable<Range> ranges)
        {
            RuleType = RuleTypes.Classic;
            ScanId = scanId;

            // ToArray takes a snapshot, so later changes to the source sequence do not reach the
            // rule; a null sequence throws.
            Ranges = ranges.ToArray();
        }

        public Range[] Ranges
        { get; private set; }

        public uint ScanId
        { get; private set; }
    }
}
