/*
 * Turns a stream of mass-spectrum scans into intensity-versus-time channels, one per builder rule.
 * Rule definitions are converted into rules numbered 1..n, and Init stores them along with an
 * empty channel dictionary. Init must run before Process, ProcessAll or GetChannels, because both
 * fields are set only there. Process hands each scan to every rule according to its RuleType, and
 * each rule's filter decides whether that scan counts. A matching scan appends one summed
 * intensity to the channel keyed by the rule's id. GetChannels then reads the collected channels,
 * and Clear drops them while keeping the rules.
 */
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.A4MSD.ChannelBuilder.Utils;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.A4MSD.ChannelBuilder
{
    public class MSDChannelBuilder
    {
        /// <summary>
        /// True only after Init was given at least one rule; an empty rule array leaves it false.
        /// </summary>
        public bool IsInit { get { return _rules != null && _rules.Any(); } }
        /// <summary>
        /// Keyed by rule id, so each rule feeds exactly one channel, created on the rule's first
        /// matching scan.
        /// </summary>
        private Dictionary<int, MSDChannel> _dicChannels;
        private BuilderRule[] _rules;

        /// <summary>
        /// A classic definition may expand to several rules, while each ignore-segment and china
        /// definition yields one. The order is classic, then ignore-segment, then china, and null
        /// groups are skipped.
        /// </summary>
        public static BuilderRule[] ConvertToBuilderRules(RulesDefinition rulesDef,
            A4MSDSettings settings)
        {
            RuleDefinitonConverter converter = new RuleDefinitonConverter(settings);

            List<BuilderRule> rules = new List<BuilderRule>();

            if (rulesDef.ClassicRules != null)
                foreach (ClassicRuleDef classicDef in rulesDef.ClassicRules)
                    rules.AddRange(converter.Convert(classicDef));

            if (rulesDef.IgnoreSegments != null)
                foreach (IgnoreSegmentRuleDef tikRuleDef in rulesDef.IgnoreSegments)
                    rules.Add(converter.Convert(tikRuleDef));

            if (rulesDef.ChinaRules != null)
                foreach (ChinaRuleDef chinaRuleDef in rulesDef.ChinaRules)
                    rules.Add(converter.Convert(chinaRuleDef));

            BuilderRule[] result = rules.ToArray();

            // Ids follow array order, so the first classic rule gets 1; Init numbers them again
            // the same way.
            SetupIds(result);

            return result;
        }

        /// <summary>
        /// Overwrites any existing Id; channel keys rely on these being unique, which sequential
        /// numbering gives.
        /// </summary>
        private static void SetupIds(BuilderRule[] rules)
        {
            int id = 1;
            foreach (BuilderRule builderRule in rules)
                builderRule.Id = id++;
        }

        public void Init(RulesDefinition rulesDef, A4MSDSettings settings)
        {
            this.Init(ConvertToBuilderRules(rulesDef, settings));
        }

        /// <summary>
        /// Replaces the rule set and discards every channel built so far.
        /// </summary>
        public void Init(params BuilderRule[] rules)
        {
            _rules = rules;
            _dicChannels = new Dictionary<int, MSDChannel>();
            SetupIds(rules);
        }

        /// <summary>
        /// Only channels with at least two values are returned. The result is lazy: CorrectFreq
        /// runs during enumeration, once per channel each time the sequence is enumerated.
        /// </summary>
        public IEnumerable<MSDChannel> GetChannels(bool correctFreq)
        {
            return _dicChannels.Where(a => a.Value.Y.Count > 1).Select(a =>
            {
                if(correctFreq) a.Value.CorrectFreq();
                return a.Value;
            });
        }


        public void ProcessAll(IEnumerable<IScan> scans)
        {
            foreach (IScan scan in scans)
            {
                Process(scan);
            }
        }

        public void Process(IScan scan)
        {
            uint scanId = MSDHelper.GetScanId(scan);

            // The x passed to every rule is BeginTime / 60, while ProcessChina's window test uses
            // the undivided BeginTime.
            float retentionTime = scan.BeginTime / 60f;

            // One scan may feed several channels, one per matching rule; RuleType values outside
            // the three cases are ignored.
            foreach (BuilderRule rule in _rules)
            {
                switch (rule.RuleType)
                {
                    case RuleTypes.Classic:
                        ProcessClassic(scan, retentionTime, scanId, (ClassicRule)rule);
                        break;
                    case RuleTypes.IgnoreSegment:
                        ProcessIgnoreSegment(scan, retentionTime, scanId, (IgnoreSegmentRule)rule);
                        break;
                    case RuleTypes.China:
                        ProcessChina(scan, retentionTime, scanId, (ChinaRule)rule);
                        break;
                }
            }
        }

        /// <summary>
        /// Classic channels keep only StartTime and EndTime, with no X list, and record the rule's
        /// single ScanId once, when the channel is created.
        /// </summary>
        private void ProcessClassic(IScan scan, double x, uint scanId, ClassicRule classicRule)
        {
            if(classicRule.ScanId != scanId)
                return;

            MSDChannel channel = GetChannel(x, classicRule.Id, classicRule.RuleType);

            // Y.Count == 0 marks a newly created channel, so its name and ranges are written only
            // once.
            if (channel.Y.Count == 0)
            {
                channel.Name = RangeUtils.ToString(classicRule.Ranges);
                channel.Ranges = classicRule.Ranges;
                channel.ScanIds.Add(classicRule.ScanId);
            }

            channel.Y.Add(GetValue(scan, classicRule.Ranges));
            channel.EndTime = x;
        }

        /// <summary>
        /// Matches on NumScanInClassicMode rather than scan id. It stores an explicit X value per
        /// point plus the id of every contributing scan.
        /// </summary>
        private void ProcessIgnoreSegment(IScan scan, double x, uint scanId, IgnoreSegmentRule isRule)
        {
            if (isRule.NumScanInClassicMode != scan.NumScanInClassicMode)
                return;

            MSDChannel channel = GetChannel(x, isRule.Id, isRule.RuleType);

            if (channel.Y.Count == 0)
            {
                channel.X = new List<double>(100);
                channel.Name = RangeUtils.ToString(isRule.Ranges);
                channel.Ranges = isRule.Ranges;
            }

            channel.ScanIds.Add(scanId);
            channel.Y.Add(GetValue(scan, isRule.Ranges));
            channel.X.Add(x);
            channel.EndTime = x;
        }

        /// <summary>
        /// Accepts a scan only when BeginTime lies within StartTime..EndTime inclusive and
        /// NumScanInClassicMode matches; e.g. StartTime 100 and EndTime 200 accept BeginTime 100
        /// and 200 but not 201.
        /// </summary>
        private void ProcessChina(IScan scan, double x,uint scanId, ChinaRule chinaRule)
        {
            if(chinaRule.StartTime > scan.BeginTime || 
                scan.BeginTime > chinaRule.EndTime|| 
                chinaRule.NumScanInClassicMode != scan.NumScanInClassicMode)
                return;

            MSDChannel channel = GetChannel(x, chinaRule.Id, chinaRule.RuleType);

            if (channel.Y.Count == 0)
            {
                channel.Name = chinaRule.Component.Name;
                channel.Component = chinaRule.Component;
                // The single range is wrapped in an array so china channels expose Ranges like the
                // other kinds.
                channel.Ranges = new RangeClasses.Range[] {chinaRule.Range};
                channel.SupportMasses = chinaRule.SupportMasses;
            }

            channel.ScanIds.Add(scanId);
            channel.Y.Add(GetValue(scan, chinaRule.Range));
            channel.EndTime = x;
        }

        /// <summary>
        /// A new channel starts with Freq 1 and StartTime set to the time of its first matching
        /// scan.
        /// </summary>
        private MSDChannel GetChannel(double x, int channelId, int type)
        {
            MSDChannel channel;

            if (!_dicChannels.TryGetValue(channelId, out channel))
            {
                _dicChannels[channelId] = channel = new MSDChannel
                {
                    RuleType = type,
                    StartTime = x,
                    Id = channelId,
                    Y = new List<double>(100),
                    Freq = 1,
                    ScanIds = new HashSet<uint>()
                };
            }

            return channel;
        }

        /// <summary>
        /// Sums intensities from the index GetIndexByLowMass returns for range.Start up to the last
        /// point whose mass is not above range.End, so End is inclusive. Stopping at the first
        /// larger mass relies on ArX being ascending.
        /// </summary>
        private double GetValue(IScan scan, RangeClasses.Range range)
        {
            int index = scan.GetIndexByLowMass(range.Start);

            double result = 0;

            for (int i = index; i < scan.Count; i++)
            {
                if (scan.ArX[i] > range.End)
                    break;
                result += scan.ArY[i];
            }

            return result;
        }

        /// <summary>
        /// Sums intensities over several ranges in one pass; ranges must be non-empty and
        /// ascending. Trace with [10,11],[13,14] and masses 10..15: 10 and 11 are added. 12 exceeds
        /// 11, so k moves on and 12 is skipped. 13 reaches the next start, and 13 and 14 are added.
        /// 15 exceeds 14, and k runs out.
        /// </summary>
        private double GetValue(IScan scan, RangeClasses.Range[] ranges)
        {
            int index = scan.GetIndexByLowMass(ranges[0].Start);

            double result = 0;

            int i = index;
            int k = 0;

            // isNice means the walk is in the gap before ranges[k], where points are skipped
            // without being summed.
            bool isNice = false;

            while (i < scan.Count)
            {
                if (isNice)
                {
                    // Reaching the next start clears the flag without advancing i, so the same
                    // point is then checked against ranges[k].End. If the point lies beyond that
                    // range too, k advances again.
                    if (scan.ArX[i] >= ranges[k].Start)
                    {
                        isNice = false;
                        continue;
                    }
                    else
                    {
                        i++;
                        continue;
                    }
                }
                else if (scan.ArX[i] > ranges[k].End)
                {
                    // Ending once k passes the last range keeps ranges[k] within the array.
                    k++;
                    if (k == ranges.Length)
                        break;
                    isNice = true;
                    continue;
                }

                result += scan.ArY[i];

                i++;
            }

            return result;
        }

        /// <summary>
        /// Rules stay loaded, so scans can be processed again into fresh channels.
        /// </summary>
        public void Clear()
        {
            _dicChannels.Clear();
        }
    }
}
