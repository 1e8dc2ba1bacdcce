/*
 * Extension methods that move sample data between a SampleInfo and a chromatogram.
 * CopyToChromatogram writes the header fields, the component concentrations and the extra
 * properties into a chromatogram. LoadFromChromatogram fills a SampleInfo back from a chromatogram
 * package file. ToAnalysisSampleInfo maps the same SampleInfo onto the analysis module's sample
 * record. A component is tied to a peak by the pair of peak name and channel name, which is the
 * pair that loading writes back.
 */
using System;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.TaskManager.Helpers
{
    public static class SampleInfoHelper
    {
        /// <summary>
        /// Errors are logged and never thrown, so a failure leaves the chromatogram partly filled.
        /// </summary>
        public static void CopyToChromatogram(this SampleInfo sampleInfo, Chromatogram.Model.Chromatogram chromatogram, string loggedUserName)
        {
            try
            {
                // The inner blocks catch their own errors so that a failed header field does not
                // stop the concentrations or the extras from being copied. The outer catch covers
                // building the peak list and enumerating the components.
                try
                {
                    // Converted by numeric value between the two purpose enums.
                    chromatogram.Purpose = (ChromatogramPurpose)sampleInfo.Purpose;

                    // A null name becomes empty, and every '#' is stripped, e.g. "S#12" becomes
                    // "S12".
                    chromatogram.Sample.Name = (sampleInfo.SampleName ?? string.Empty).Replace("#", string.Empty);
                    chromatogram.Sample.Volume = sampleInfo.SampleVolume;
                    chromatogram.Sample.Dilution = sampleInfo.SampleDilution;

                    // The logged-in user takes precedence. The sample's analyst is used only when
                    // the user name is null or empty.
                    chromatogram.User = string.IsNullOrEmpty(loggedUserName) ? sampleInfo.Analyst : loggedUserName;
                    chromatogram.Comment = sampleInfo.Comments;
                    chromatogram.Sample.SamplingDate = sampleInfo.SamplingDate;
                    chromatogram.Sample.SamplingPlace = sampleInfo.SamplingPlace;
                }
                catch (Exception e)
                {
                    EventsLogger.Error("SampleInfoHelper", e, "{B4E108FA-DF13-4D8A-AF56-E181F00112C7}");
                }

                // The channel–peak pairs are flattened once, so each component lookup is a linear
                // scan over all peaks in every channel.
                var pcs = chromatogram.Channels.SelectMany(channel => channel.Peaks, (channel, peak) => new { Peak = peak, Channel = channel }).ToArray();

                foreach (var info in sampleInfo.Components)
                {
                    try
                    {
                        // Both names must match. With duplicate pairs only the first receives
                        // values, and components with no peak are skipped.
                        var pc = pcs.FirstOrDefault(p => p.Peak.Name == info.Name && p.Channel.Name == info.ChannelName);
                        if (pc == null)
                            continue;
                        pc.Peak.Concentration.Value = info.Concentration.Value;
                        pc.Peak.Concentration.Delta = info.Concentration.Delta;
                    }
                    catch (Exception e)
                    {
                        EventsLogger.Error("SampleInfoHelper", e, "{B1FBECE3-8B41-4915-8CF3-1EFE34AEF8DC}");
                    }
                }

                try
                {
                    // Entries with a null or empty key are skipped. Each value is written to the
                    // extra that Extras.Item returns for a new Extra that carries only the key.
                    if (sampleInfo.ExtraProperties != null)
                        foreach (var ep in sampleInfo.ExtraProperties.Where(ep => !string.IsNullOrEmpty(ep.Key)))
                            chromatogram.Extras.Item(new Extra { Key = ep.Key }).Value = ep.Value;
                }
                catch (Exception e)
                {
                    EventsLogger.Error("SampleInfoHelper", e, "{F5FD631B-6C3D-49B3-9E42-30B34E19B416}");
                }
            }
            catch (Exception e)
            {
                EventsLogger.Error("SampleInfoHelper", e, "{E3B496E2-749E-4DF2-8D21-4E3D2A4399B6}");
            }
        }

        /// <summary>
        /// Does nothing when the path is null, empty or names no existing file, so the current
        /// contents are kept.
        /// </summary>
        public static void LoadFromChromatogram(this SampleInfo sampleInfo, string path, Func<string, string> channelIdGetter, Func<string, double> timeGetter)
        {
            if (String.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
                return;

            // The lists are cleared before deserializing, so a failed load leaves them empty
            // rather than stale.
            sampleInfo.ExtraProperties.Clear();
            sampleInfo.Components.Clear();

            var package = ChromatogramPackageSerializer.Deserialize(path, (ChromatogramPackageDepth)4099);
            var chromatogram = package.Chromatogram;

            sampleInfo.Comments = chromatogram.Comment;
            // With no getter, or when the getter returns NaN, the existing AnalysisTime stays. A
            // getter returning 12.5 sets it to 12.5.
            var time = timeGetter != null ? timeGetter(chromatogram.InstrumentXml) : double.NaN;
            sampleInfo.AnalysisTime = double.IsNaN(time) ? sampleInfo.AnalysisTime : time;

            // Only permanent peaks become components, each tagged with its channel name so that
            // CopyToChromatogram can match it back.
            foreach (var component in chromatogram.Channels
                .SelectMany(channel => channel.Peaks.Where(p => p.IsPermanent), (channel, peak) => new ComponentInfo
                {
                    Name = peak.Name,
                    Concentration = new ConcentrationInfo { Value = peak.Concentration.Value, Delta = peak.Concentration.Delta },
                    Standard = peak.Standard,
                    ChannelName = channel.Name
                }))
            {
                sampleInfo.Components.Add(component);
            }

            // Only extras whose group starts with "Input" are loaded. Extras with a null group are
            // excluded.
            foreach (var ep in chromatogram.Extras.Where(ex => ex.Group != null && ex.Group.StartsWith("Input")))
            {
                sampleInfo.ExtraProperties.Add(new ExtraProperty
                {
                    Name = ep.Name,
                    Key = ep.Key,
                    Value = ep.Value
                });
            }

            // Each channel's OriginalId is used, or its Name when that is null. The mapped ids are
            // joined, e.g. "A; B" for two channels.
            sampleInfo.Channels = String.Join("; ", chromatogram.Channels.Select(ch => channelIdGetter((ch.OriginalId ?? ch.Name))));
        }

        public static AnalysisSampleInfo ToAnalysisSampleInfo(this SampleInfo info)
        {
            return new AnalysisSampleInfo
            {
                Channels = info.Channels,
                AnalysisTime = info.AnalysisTime,
                Analyst = info.Analyst,
                Comments = info.Comments,
                Dilution = info.SampleDilution,
                Method = info.Method,
                Project = info.Project,
                Purpose = (Welnovel.Panel.Analysing.AnalysisChromatogramPurpose)((int)info.ChromatogramPurpose),
                SampleName = info.SampleName,
                SamplingDate = info.SamplingDate,
                SamplingPlace = info.SamplingPlace,
                Volume = info.SampleVolume,
                CalibrationLevel = info.CalibrationLevel,
                Tag = info.WriteAnalysis ? new object() : null
            };
        }
    }
}
