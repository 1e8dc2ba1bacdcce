/*
 * Helpers that find an analysis method file from sample info, list its calibration levels for
 * display, and load its chromatogram. The method file is located first, and the level list is read
 * from CalibrationLevelsCache. A loaded chromatogram is cut down to integrable channels with only
 * their permanent peaks and no sample data.
 */
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.Scheduler.UI.Properties;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    static class GraduationLevelsProvider
    {
        public static string GetMethodFullPath(this IAnalysisSampleInfo info)
        {
            // A null project or method name is replaced with an empty string before the two are
            // joined into a full name.
            return Project.GetMethodFullName(info.Project ?? string.Empty, info.GetMethodName() ?? string.Empty);
        }

        public static string[] GetGraduationLevels(IAnalysisSampleInfo info, Scheduler.Model.Scheduler scheduler)
        {
            var methodName = GetMethodFullPath(info);
            var cacheItem = CalibrationLevelsCache.Instance[methodName];
            // The "no level" entry always comes first, and each cached name follows with a 1-based
            // index. For example, names ["A","B"] give [NoLevel, Level(1,"A"), Level(2,"B")]. Null
            // Names leave only the first entry.
            return Enumerable.Repeat(Resources.GraduationLevelsProvider_NoLevel, 1)
                .Concat(cacheItem.Names != null ? cacheItem.Names.Select((l, i) => string.Format(Resources.GraduationLevelsProvider_Level, i + 1, l)) : new string[0])
                .ToArray();
        }

        public static ChromatogramPackage GetMethodChromatogram(IAnalysisSampleInfo info)
        {
            // Returns null when there is no info, the method file is missing, or the package fails
            // to load.
            if (info == null)
                return null;
            var methodName = GetMethodFullPath(info);
            if (!File.Exists(methodName))
                return null;
            var method = MethodHelper.GetPackage(methodName);
            if (method == null)
                return null;
            // ToArray takes a snapshot first, so items can be removed from the collection without
            // changing it while it is being enumerated. The same pattern is used for peaks below.
            method.Chromatogram.Channels.Where(ch => !ch.IsIntegrable).ToArray().ProcessAll(ch => method.Chromatogram.Channels.Remove(ch));
            method.Chromatogram.Channels.ProcessAll(ch =>
            {
                ch.Peaks.Where(p => !p.IsPermanent).ToArray().ProcessAll(p => ch.Peaks.Remove(p));
                ch.Samples.Data = null;
                ch.Samples.DataX = null;
            });
            return method;
        }
    }
}
