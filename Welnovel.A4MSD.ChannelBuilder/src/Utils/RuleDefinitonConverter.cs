/*
 * Turns stored rule definitions into builder rules for the current instrument settings. The
 * constructor builds one RuleSegment per classic segment, numbering segments from zero, and each
 * RuleSegment derives the scan identifiers of its scans. The classic conversion fans one range
 * result out to every such identifier. Ignore-segment and China definitions each map to a single
 * rule, and GetResult is the shared step that reduces a definition's range lists to one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.ChannelBuilder.RangeClasses;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;
using Range = Welnovel.A4MSD.ChannelBuilder.RangeClasses.Range;

namespace Welnovel.A4MSD.ChannelBuilder.Utils
{
    public class RuleDefinitonConverter
    {
        private readonly A4MSDSettings _settings;
        private readonly RuleSegment[] _segments;

        public RuleDefinitonConverter(A4MSDSettings settings)
        {
            _settings = settings;
            _segments =
                ModeConverter.GetClassicSegments(settings, double.MaxValue).
                Select((a, i) => new RuleSegment(a, (uint) i)).ToArray();
        }

        public RulesDefinition GetDefault(DeviceMethod method = null)
        {
            return RuleDefsUtils.Default(_settings, method);
        }

        /// <summary>
        /// This is a lazy iterator: GetResult runs only when the sequence is enumerated, and again
        /// on each enumeration. An empty range result yields nothing; otherwise every scan id of
        /// every segment gets a ClassicRule sharing the same results list.
        /// </summary>
        public IEnumerable<BuilderRule> Convert(ClassicRuleDef classicDef)
        {
            var results = GetResult(classicDef);
            if (results.Count > 0)
            {
                foreach (var ruleSegment in _segments)
                {
                    foreach (var scanId in ruleSegment.ScanIds)
                    {
                        yield return new ClassicRule(scanId, results);
                    }
                }
            }
        }

        /// <summary>
        /// GetResult accepts this definition because IgnoreSegmentRuleDef is a ClassicRuleDef.
        /// Returns null when the ranges reduce to nothing, and ScanNumber is narrowed to short.
        /// </summary>
        public BuilderRule Convert(IgnoreSegmentRuleDef isRuleDef)
        {
            var results = GetResult(isRuleDef);
            if (results.Count > 0)
            {
                return new IgnoreSegmentRule((short) isRuleDef.ScanNumber, results);
            }
            return null;
        }

        public BuilderRule Convert(ChinaRuleDef chinaRuleDef)
        {
            return new ChinaRule(chinaRuleDef.Component, chinaRuleDef.Component.Mass, chinaRuleDef.Component.SupportMass,
                                 _settings.TSimChinaMode.UseTik ? (short)2 : (short)1);
        }
        private IList<Range> GetResult(ClassicRuleDef ruleDef)
        {
            var results = RangeUtils.GetResult(ruleDef.MainRanges, ruleDef.AdditionRanges, ruleDef.RangeOperation);

            return results;
        }
    }

    public class RuleSegment
    {
        public RuleSegment(Segment segment, uint numSegment)
        {
            Segment = segment;
            NumSegment = numSegment;

            // Each scan's id combines the segment number with the count of elementary scans in the
            // scans before it; for scans holding 2, 3 and 1 elementary scans the offsets are 0, 2
            // and 5.
            uint id = 0; 
            List<uint> scanIds = new List<uint>();
            foreach (var scan in segment.Scans)
            {
                scanIds.Add(MSDHelper.GetScanId(numSegment, id));
                id += (uint) scan.ElementaryScans.Length;
            }
            ScanIds = scanIds.ToArray();
        }

        public uint[] ScanIds { get; set; }
        public uint NumSegment { get; set; }
        public Segment Segment { get; private set; }
    }
}
