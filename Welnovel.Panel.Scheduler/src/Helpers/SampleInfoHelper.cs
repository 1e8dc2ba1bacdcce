using System;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.Helpers
{
    /// <summary>
    /// Перенос паспорта пробы задачи анализа в хроматограмму.
    /// </summary>
    public static class SampleInfoHelper
    {
        /// <summary>
        /// Copies the sample passport into the chromatogram. A non-empty loggedUserName replaces
        /// the analyst as the chromatogram user.
        /// </summary>
        public static void CopyToChromatogram(this AnalysisSampleInfo sampleInfo, Chromatogram.Model.Chromatogram chromatogram, string loggedUserName = null)
        {
            // Errors are logged, not thrown. The two blocks are separate, so a failure among the
            // main fields skips the fields after it but extras are still copied.
            try
            {
                chromatogram.Purpose = (ChromatogramPurpose)sampleInfo.Purpose;
                // A null name becomes empty and every "#" is removed, so "A#12" becomes "A12".
                chromatogram.Sample.Name = (sampleInfo.SampleName ?? string.Empty).Replace("#", string.Empty);
                chromatogram.Sample.Volume = sampleInfo.Volume;
                chromatogram.Sample.Dilution = sampleInfo.Dilution;
                chromatogram.User = string.IsNullOrEmpty(loggedUserName) ? sampleInfo.Analyst : loggedUserName;
                chromatogram.Comment = sampleInfo.Comments;
                chromatogram.Sample.SamplingDate = sampleInfo.SamplingDate;
                chromatogram.Sample.SamplingPlace = sampleInfo.SamplingPlace;
            }
            catch (Exception e)
            {
                // The two GUIDs tell the two log sites apart.
                EventsLogger.Error("SampleInfoHelper", e, "{6A0E3D52-8C1B-4B8E-9E0A-2F7C4D1B5A90}");
            }

            try
            {
                // Extras with no key are skipped, and null Extras copies nothing.
                if (sampleInfo.Extras != null)
                    foreach (var extra in sampleInfo.Extras.Where(ex => !string.IsNullOrEmpty(ex.Key)))
                        chromatogram.Extras.Item(new Extra { Key = extra.Key, Name = extra.Name, Group = extra.Group }).Value = extra.Value;
            }
            catch (Exception e)
            {
                EventsLogger.Error("SampleInfoHelper", e, "{0B6F5E1C-3D2A-4F7B-8E9C-1A2B3C4D5E6F}");
            }
        }

        /// <summary>
        /// Паспорт пробы из файла метода (хроматограммы): поля, выбранные settings. Нет файла - null.
        /// </summary>
        public static ChromatogramPackage LoadFromChromatogram(this AnalysisSampleInfo sampleInfo, string path, Func<string, string> channelIdGetter, Func<string, double> timeGetter, SampleInfoCopySettings settings = SampleInfoCopySettings.All)
        {
            // No path or no file gives null and leaves sampleInfo unchanged.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            // Only the main chromatogram and the channel properties are loaded. The package is
            // returned to the caller.
            var package = ChromatogramPackageSerializer.Deserialize(path, ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties);
            LoadFromChromatogram(sampleInfo, package.Chromatogram, channelIdGetter, timeGetter, settings);
            return package;
        }

        /// <summary>
        /// Copies only the fields whose flag is set. Channels are joined with "; " after each
        /// OriginalId is mapped through channelIdGetter, with Name used when OriginalId is null.
        /// Without a getter, channels are left as they are.
        /// </summary>
        public static void LoadFromChromatogram(this AnalysisSampleInfo sampleInfo, Chromatogram.Model.Chromatogram chromatogram, Func<string, string> channelIdGetter, Func<string, double> timeGetter, SampleInfoCopySettings settings = SampleInfoCopySettings.All)
        {
            // A null chromatogram leaves sampleInfo unchanged.
            if (chromatogram == null)
                return;
            if (settings.HasFlag(SampleInfoCopySettings.Volume))
                sampleInfo.Volume = chromatogram.Sample.Volume.Value;
            if (settings.HasFlag(SampleInfoCopySettings.Purpose))
                sampleInfo.Purpose = (AnalysisChromatogramPurpose)chromatogram.Purpose;
            if (settings.HasFlag(SampleInfoCopySettings.SampleName))
                sampleInfo.SampleName = chromatogram.Sample.Name;
            if (settings.HasFlag(SampleInfoCopySettings.Dilution))
                sampleInfo.Dilution = chromatogram.Sample.Dilution;
            if (settings.HasFlag(SampleInfoCopySettings.Analyst))
                sampleInfo.Analyst = chromatogram.User;
            if (settings.HasFlag(SampleInfoCopySettings.Comments))
                sampleInfo.Comments = chromatogram.Comment;
            if (settings.HasFlag(SampleInfoCopySettings.SamplingDate))
                sampleInfo.SamplingDate = chromatogram.Sample.SamplingDate;
            if (settings.HasFlag(SampleInfoCopySettings.SamplingPlace))
                sampleInfo.SamplingPlace = chromatogram.Sample.SamplingPlace;
            // The analysis time is not copied: AnalysisSampleInfo reads it from its instrument method.
            if (settings.HasFlag(SampleInfoCopySettings.Channels) && channelIdGetter != null)
                sampleInfo.Channels = string.Join("; ", chromatogram.Channels.Select(ch => channelIdGetter(ch.OriginalId ?? ch.Name)));
            if (settings.HasFlag(SampleInfoCopySettings.Extras))
            {
                // Only extras of the "Input..." groups are entered with the sample.
                var extras = new Extras();
                foreach (var extra in chromatogram.Extras.Where(ex => ex.Group != null && ex.Group.StartsWith("Input")))
                    extras.Item(new Extra { Key = extra.Key, Name = extra.Name, Group = extra.Group }).Value = extra.Value;
                // Replaces the whole collection: extras set earlier are dropped, and if no group
                // starts with "Input" the collection ends up empty.
                sampleInfo.Extras = extras;
            }
        }
    }
}
