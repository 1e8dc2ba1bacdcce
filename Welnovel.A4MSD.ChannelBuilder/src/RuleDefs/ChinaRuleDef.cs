/*
 * Pairs a China component with the scan identifiers its rule applies to.
 */
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;

namespace Welnovel.A4MSD.ChannelBuilder.RuleDefs
{
    public class ChinaRuleDef
    {
        public ChinaComponent Component { get; set; }
        public uint[] ScanIds { get; set; }
    }
}
