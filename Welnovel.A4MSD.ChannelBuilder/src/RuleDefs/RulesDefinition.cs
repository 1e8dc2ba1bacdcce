/*
 * Top-level container grouping the classic, ignore-segment and China rule definition arrays.
 */
using System.Xml.Serialization;

namespace Welnovel.A4MSD.ChannelBuilder.RuleDefs
{
    public class RulesDefinition
	{
		public ClassicRuleDef[] ClassicRules { get; set; }

		public IgnoreSegmentRuleDef[] IgnoreSegments { get; set; }

		public ChinaRuleDef[] ChinaRules { get; set; }
	}
}
