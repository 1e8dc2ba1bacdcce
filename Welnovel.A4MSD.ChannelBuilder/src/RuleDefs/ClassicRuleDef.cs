/*
 * Plain data for a classic rule: main and additional mass ranges plus an integer range operation
 * code.
 */
using Welnovel.A4MSD.ChannelBuilder.RangeClasses;
using Welnovel.A4MSD.Model.Classes;

namespace Welnovel.A4MSD.ChannelBuilder.RuleDefs
{
    public class ClassicRuleDef
    {
        public Range[] MainRanges { get; set; }
        public Range[] AdditionRanges { get; set; }
        public int RangeOperation { get; set; }
    }
}
