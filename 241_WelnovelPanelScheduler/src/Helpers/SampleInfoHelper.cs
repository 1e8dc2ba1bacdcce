using System;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.Helpers
{
    /// <summary>
    /// Перенос паспорта пробы задачи анализа в хроматограмму.
    /// </summary>
    public static class SampleInfoHelper
    {
        public static void CopyToChromatogram(this AnalysisSampleInfo sampleInfo, Chromatogram.Model.Chromatogram chromatogram, string loggedUserName = null)
        {
            try
            {
                chromatogram.Purpose = (ChromatogramPurpose)sampleInfo.Purpose;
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
                EventsLogger.Error("SampleInfoHelper", e, "{6A0E3D52-8C1B-4B8E-9E0A-2F7C4D1B5A90}");
            }

            try
            {
                if (sampleInfo.Extras != null)
                    foreach (var extra in sampleInfo.Extras.Where(ex => !string.IsNullOrEmpty(ex.Key)))
                        chromatogram.Extras.Item(new Extra { Key = extra.Key, Name = extra.Name, Group = extra.Group }).Value = extra.Value;
            }
            catch (Exception e)
            {
                EventsLogger.Error("SampleInfoHelper", e, "{0B6F5E1C-3D2A-4F7B-8E9C-1A2B3C4D5E6F}");
            }
        }
    }
}
