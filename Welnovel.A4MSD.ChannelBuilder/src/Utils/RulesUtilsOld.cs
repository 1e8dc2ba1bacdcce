/*
 * Reads rule definitions from a second, uncompressed binary format in which every count is guarded
 * by a position-based checksum. LoadFromStream detects one of two byte headers, or neither, and
 * reads the classic records. For the China header, when settings and a device method are given, it
 * also reads a trailing China section; if that section holds any records, it replaces the rules
 * read before it. SetupScanInds then assigns scan ids by matching retention times. Any failure
 * makes LoadFromStream return null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.ChannelBuilder.RangeClasses;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.ChannelBuilder.Utils
{
    public static class RulesUtilsOld
    {
        /// <summary>
        /// The two headers differ only in their last byte; a stream may start with either of them
        /// or with neither.
        /// </summary>
        private static readonly byte[] Header = new byte[]{ 0x4d, 0x53, 0x44, 0x52, 0x75, 0x6c, 0x65, 0x73, 0x20, 0x76, 0x31, 0x2e, 0x31 };
        private static readonly byte[] HeaderChina = new byte[] { 0x4d, 0x53, 0x44, 0x52, 0x75, 0x6c, 0x65, 0x73, 0x20, 0x76, 0x31, 0x2e, 0x32 };

        private static bool CheckHeader(Stream stream)
        {
            return CheckHeader(Header, stream);
        }
        private static bool CheckHeaderChina(Stream stream)
        {
            return CheckHeader(HeaderChina, stream);
        }
        private static bool CheckHeader(byte[] header, Stream stream)
        {
            // A stream no longer than the header cannot match. All stops at the first differing
            // byte and leaves the position partway into the header, so callers reset Position
            // before trying anything else.
            if (header.Length >= stream.Length)
                return false;
            return header.All(b => stream.ReadByte() == b);
        }

        /// <summary>
        /// Largest zero-based scan index over all classic segments: segments with 3 and 5 scans
        /// give 4, and no segments give 0.
        /// </summary>
        public static int GetMaxScanNumber(IMSData data)
        {
            Model.Classes.Modes.Segment[] segments = ModeConverter.GetClassicSegments(data.Settings, Double.MaxValue);
            int maxScanNumber = 0;
            foreach (Model.Classes.Modes.Segment segment in segments)
	        {
                maxScanNumber = Math.Max(segment.Scans.Length - 1, maxScanNumber);
	        }
            return maxScanNumber;
        }

        public static RulesDefinition LoadFromStream(Stream stream, A4MSDSettings settings, DeviceMethod deviceMethod, int maxScanNumber)
        {
            try
            {
                var classicRules = new List<ClassicRuleDef>();
                var ignoreSegment = new List<IgnoreSegmentRuleDef>();
                long pos = stream.Position;
                // Проверка формат
                bool isOld = true;
                bool isChina = false;
                ChinaRuleDef[] chinaRuleDefs = new ChinaRuleDef[0];
                // The China header is followed by one extra byte, which is skipped. isOld stays
                // true here, so the records carry the classic/ignore flag byte.
                if (CheckHeaderChina(stream))
                {
                    stream.ReadByte();
                    isChina = true;
                }
                else
                {
                    stream.Position = pos;
                    // With neither header the stream is rewound and the records have no flag byte,
                    // so every record becomes a classic rule.
                    if (!CheckHeader(stream))
                    {
                        stream.Position = pos;
                        isOld = false;
                    }
                }
                int count = ReadCount(stream);
                for (int i = 0; i < count; i++)
                {
                    var ranges = LoadRanges(stream);
                    var additionRanges = LoadRanges(stream);
                    int rangeOperation = stream.ReadByte();
                    bool classic = true;
                    // Only headed formats store this byte; zero means classic, anything else means
                    // ignore-segment.
                    if (isOld)
                        classic = stream.ReadByte() == 0;

                    if (classic)
                    {
                        classicRules.Add(new ClassicRuleDef { MainRanges = ranges, AdditionRanges = additionRanges, RangeOperation = rangeOperation });
                    }
                    else
                    {
                        // An ignore-segment record is copied for each scan number from 0 through
                        // maxScanNumber, and all copies share the same range arrays; a
                        // maxScanNumber of 2 gives three definitions.
                        for (int j = 0; j <= maxScanNumber; j++)
                        {
                            ignoreSegment.Add(new IgnoreSegmentRuleDef
                            {
                                MainRanges = ranges,
                                AdditionRanges = additionRanges,
                                RangeOperation = rangeOperation,
                                ScanNumber = j
                            });
                        }
                    }
                }

                if (isChina)
                {
                    // Without settings and a device method the China section is not read, so
                    // ChinaRules stays empty and the classic rules are kept.
                    if (settings != null && deviceMethod != null)
                    {
                        chinaRuleDefs = SetupScanInds(LoadChina(stream, classicRules, ignoreSegment), settings, deviceMethod);
                    }
                }

                var rulesDef = new RulesDefinition
                                   {
                                       ChinaRules = chinaRuleDefs,
                                       ClassicRules = classicRules.ToArray(),
                                       IgnoreSegments = ignoreSegment.ToArray()
                                   };
                return rulesDef;
            }
            catch (Exception)
            {
                // Any exception, including the checksum failure thrown by ReadCount, becomes a
                // null result.
                return null;
            }
        }

        private static ChinaRuleDef[] SetupScanInds(ChinaRuleDef[] chinaRules, A4MSDSettings settings,
                                                    DeviceMethod deviceMethod)
        {
            // Ids are assigned only for TSimChina settings. A scan assigns MatchingIds at its
            // index when its retention time is within 0.001 of the component's and the index fits,
            // so the last such scan wins; for example, 5.0 matches 5.0004. Rules with no match
            // keep the ids read from the stream.
            if (settings.ModeType == ModeType.TSimChina)
            {
                var mode = settings.TSimChinaMode;
                foreach (var rule in chinaRules)
                {
                    int ind = 0;
                    foreach (var scan in mode.Scans)
                    {
                        if (ind < deviceMethod.MatchingIds.Length &&
                            Math.Abs(scan.RetentionTime - rule.Component.RetentionTime) < 0.001)
                        {
                            rule.ScanIds = deviceMethod.MatchingIds[ind];
                        }
                        ind++;
                    }
                }
            }
            return chinaRules;
        }

        private static ChinaRuleDef[] LoadChina(Stream stream, List<ClassicRuleDef> classic, List<IgnoreSegmentRuleDef> ignore)
        {
            // The first int is read and discarded.
            Helper.ReadInt(stream);
            int count = ReadCount(stream);
            var rules = new List<ChinaRuleDef>();
            if (count > 0)
            {
                // A non-empty China section discards the classic and ignore-segment rules read
                // earlier.
                classic.Clear();
                ignore.Clear();
                for (int i = 0; i < count; i++)
                {
                    var rule = new ChinaRuleDef();
                    var comp = new ChinaComponent(0);
                    rule.Component = comp;
                    comp.Name = ReadString(stream);
                    int scanIdsCount = ReadCount(stream);
                    var ids = new List<uint>();
                    for (int j = 0; j < scanIdsCount; j++)
                    {
                        ids.Add((uint) Helper.ReadInt(stream));
                    }
                    rule.ScanIds = ids.ToArray();
                    comp.RetentionTime = Helper.ReadDouble(stream);
                    comp.WindowWidth = Helper.ReadDouble(stream);
                    // Record layout: name, scan ids, retention time, window width, a flag byte,
                    // then two range lists.
                    bool classicRule = stream.ReadByte() == 1;
                    var ranges1 = LoadRanges(stream);
                    var ranges2 = LoadRanges(stream);
                    if (classicRule)
                    {
                        // A flagged record adds no China rule. Only the first flagged record
                        // contributes anything: its first range list becomes one ignore-segment
                        // rule for scan 0.
                        if (!ignore.Any())
                        {
                            ignore.Add(new IgnoreSegmentRuleDef
                            {
                                MainRanges = ranges1,
                                AdditionRanges = new Range[0],
                                ScanNumber = 0
                            });
                        }
                    }
                    else
                    {
                        // Only single masses in the second list count: the first becomes the
                        // component mass and all of them become support masses. A record without
                        // any single mass is dropped.
                        var doubles =
                            ranges2.Where(a => a is SingleMass).Select(b => ((SingleMass) b).Mass).ToArray();
                        if (doubles.Any())
                        {
                            ((IChinaComponent) comp).SetMass(doubles[0]);
                            comp.SupportMass = doubles.ToArray();
                            rules.Add(rule);
                        }
                    }
                }
            }

            return rules.ToArray();
        }

        private static Range[] LoadRanges(Stream stream)
        {
            int count = ReadCount(stream);
            // A zero count does not give an empty array; the result comes from RangeUtils.Tik()
            // instead.
            if (count == 0)
            {
                return RangeUtils.Tik();
            }
            var rangesResult = new List<Range>(count);
            for (int i = 0; i < count; i++)
            {
                // Each entry stores three doubles. A NaN mass marks a range from min to max;
                // otherwise the entry is a single mass and min and max are ignored.
                double mass = Helper.ReadDouble(stream);
                double min = Helper.ReadDouble(stream);
                double max = Helper.ReadDouble(stream);
                if (Double.IsNaN(mass))
                {
                    rangesResult.Add(new MassRange(min, max));
                }
                else
                {
                    rangesResult.Add(new SingleMass(mass));
                }
            }
            return rangesResult.ToArray();
        }

        /// <summary>
        /// Each count is followed by a checksum equal to the count XOR the stream position just
        /// after the count, so count 3 at position 14 requires 13. A mismatch throws.
        /// </summary>
        internal static int ReadCount(Stream stream)
        {
            int count = Helper.ReadInt(stream);
            int pos = (int)stream.Position;
            int sum = Helper.ReadInt(stream);
            if ((count ^ pos) != sum)
                throw new Exception("");
            return count;
        }

        /// <summary>
        /// Reads the count that prefixes a string; unlike ReadCount, it raises no checksum
        /// exception.
        /// </summary>
        internal static int ReadCountSafe(Stream stream)
        {
            int res = Helper.ReadInt(stream);
            int pos = (int)stream.Position;
            int sum = pos ^ res;
            if ((res ^ pos) != sum)
                stream.Position -= 4;
            return res;
        }

        internal static String ReadString(Stream stream)
        {
            int count = ReadCountSafe(stream);
            String res = null;
            // The count is in UTF-16 characters, so twice that many bytes are read and decoded as
            // little-endian Unicode. A negative count, or one above the bytes remaining, gives
            // null.
            if (count >= 0 && count <= stream.Length - stream.Position)
            {
                byte[] buffer = new byte[count << 1];
                stream.Read(buffer, 0, buffer.Length);
                return Encoding.Unicode.GetString(buffer);
            }
            return res;
        }
    }
}
