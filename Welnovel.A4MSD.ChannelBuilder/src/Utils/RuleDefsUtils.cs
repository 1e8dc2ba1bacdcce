/*
 * Builds default rule definitions from instrument settings. In TSim mode the defaults are one
 * ignore-segment definition per Tik entry, plus one china definition for each index-aligned pair
 * of a matching-id set and a TSim scan. In any other mode the default is a single classic
 * definition whose main and addition ranges are each one MassRange. The resulting RulesDefinition
 * is the input that the channel builder converts into rules.
 */
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.A4MSD.ChannelBuilder.Utils
{
    public static class RuleDefsUtils
    {
        /// <summary>
        /// Returns null when there is no data; otherwise uses the data's own settings and device
        /// method.
        /// </summary>
        public static RulesDefinition Default(IMSData data)
        {
            if (data == null) return null;
            return data.Settings.Default(data.DeviceMethod);
        }

        /// <summary>
        /// Either TSim group may come back null or empty, and rule conversion skips a null group.
        /// </summary>
        public static RulesDefinition Default(this A4MSDSettings settings, DeviceMethod deviceMethod = null)
        {
            if (settings.ModeType == ModeType.TSim)
                return new RulesDefinition
                {
                    IgnoreSegments = settings.TSimChinaMode.DefaultIgnoreSegmentDef(),
                    ChinaRules = settings.DefaultChinaRuleDef(deviceMethod)
                };

            return Default();
        }

        /// <summary>
        /// Both range sets start as a single MassRange from RangeUtils.Tik.
        /// </summary>
        public static T DefaultClassicRuleDef<T>() where T : ClassicRuleDef, new()
        {
            T def = new T();
            def.MainRanges = RangeUtils.Tik();
            def.AdditionRanges = RangeUtils.Tik();
            return def;
        }

        public static RulesDefinition Default()
        {
            RulesDefinition rulesDef = new RulesDefinition();
            rulesDef.ClassicRules = new[] { DefaultClassicRuleDef<ClassicRuleDef>() };
            return rulesDef;
        }

        public static ChinaRuleDef[] DefaultChinaRuleDef(this A4MSDSettings settings, DeviceMethod deviceMethod = null)
        {
            TSimChinaMode tsimChinaMode = settings.TSimChinaMode;
            // No TSim configuration, or one with no scans, gives an empty array rather than null.
            if(tsimChinaMode == null || tsimChinaMode.Scans.Length == 0)
                return new ChinaRuleDef[0];

            // Without an explicit method, one is derived from the settings.
            DeviceMethod method = deviceMethod ?? MSDSettingsHelper.ToDeviceMethod(settings);

            List<ChinaRuleDef> lst = new List<ChinaRuleDef>();

            // Only index-aligned pairs are used; e.g. three MatchingIds entries and two scans give
            // two definitions, and the extra entry is ignored.
            int pairCount = Math.Min(method.MatchingIds.Length, tsimChinaMode.Scans.Length);

            for (int i = 0; i < pairCount; i++)
            {
                lst.Add(new ChinaRuleDef
                {
                    Component = tsimChinaMode.Scans[i].ToChinaComponent(),
                    ScanIds = method.MatchingIds[i]
                });
            }

            return lst.ToArray();
        }

        public static IgnoreSegmentRuleDef[] DefaultIgnoreSegmentDef(this BaseTikMode tikMode)
        {
            // Returns null rather than an empty array when Tik is off.
            if(tikMode == null || !tikMode.UseTik)
                return null;

            List<IgnoreSegmentRuleDef> lst = new List<IgnoreSegmentRuleDef>();
            for (int i = 0; i < tikMode.Tik.Length; i++)
            {
                IgnoreSegmentRuleDef def = DefaultClassicRuleDef<IgnoreSegmentRuleDef>();
                // ScanNumber is 1-based: the first Tik entry gets 1.
                def.ScanNumber = i + 1;
                lst.Add(def);
            }

            return lst.ToArray();
        }

        /// <summary>
        /// The first mass goes to the constructor, so Masses must be non-empty; SupportMass gets a
        /// new array of all masses, the first included.
        /// </summary>
        public static ChinaComponent ToChinaComponent(this TSimChinaScan scan)
        {
            return new ChinaComponent(scan.Masses[0])
            {
                Name = scan.Name,
                RetentionTime = scan.RetentionTime,
                WindowWidth = scan.WindowWidth,
                SupportMass = scan.Masses.ToArray()
            };
        }

        /// <summary>
        /// Same contents as RangeUtils.Tik: a one-element array with a new MassRange.
        /// </summary>
        public static RangeClasses.Range[] FullIonCurrent()
        {
            return new RangeClasses.Range[] { new RangeClasses.MassRange()};
        }
    }
}
