/*
 * Finds converter plugins in the plugin manager's list by project type id, by file extension, or
 * by the native chromatogram type they produce, and uses them to load chromatograms and turn them
 * into native objects, new projects or files of another format. Reading goes through a source
 * plugin's path-based methods, and native objects come from a target plugin that implements
 * INativeSaveable; an optional progress callback gets the running count after each chromatogram.
 * When a plugin or the input is missing, most methods log an info message or return -1, null or an
 * empty collection rather than throwing. File-to-file Convert handles the CDF and chrx pairs with
 * dedicated converters and otherwise moves data between two plugin chromatogram instances through
 * XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.CdfConverter.Process.Chromatogram;
using Welnovel.Chromatogram.CdfConverter.Process.MSD;
using Welnovel.Chromatogram.Manager;
using Welnovel.Converter.Common;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.CommonPlugins;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.ChromatogramOpener
{
    public static class ChromatogramOpener
    {
        /// <summary>
        /// The single flag is passed on as both the calibration and the calculation flag.
        /// </summary>
        public static object GetNativeChromatogramInstance(int sourceType,
                                                       int targetType,
                                                       string projectPath,
                                                       string chromatogrmaPath,
                                                       bool saveAuxiliaryChromatograms)
        {
            return GetNativeChromatogramInstance(sourceType, targetType, projectPath, chromatogrmaPath, saveAuxiliaryChromatograms, saveAuxiliaryChromatograms);
        }

        /// <summary>
        /// Wraps the one path in a list and returns the first native object, or null when a plugin
        /// is missing or the source yields nothing; no progress is reported.
        /// </summary>
        public static object GetNativeChromatogramInstance(int sourceType,
                                                       int targetType,
                                                       string projectPath,
                                                       string chromatogrmaPath,
                                                       bool saveCalibrationChromatograms,
                                                       bool saveCalculationChromatograms)
        {
            return
                GetNativeChromatograms(sourceType,
                                       targetType,
                                       projectPath,
                                       new List<string>() { chromatogrmaPath },
                                       saveCalibrationChromatograms, saveCalculationChromatograms, null)
                    .FirstOrDefault();
        }

        /// <summary>
        /// Returns -1 both when no plugin has sourceType and when that plugin yields no
        /// chromatogram for the path, so callers cannot tell these cases apart; a found
        /// chromatogram with no calibration chromatograms gives 0.
        /// </summary>
        public static int GetCalibrationChromatogramsCount(int sourceType, string projectPath, string chromatogrmaPath)
        {
            // If several plugins share the type id, only the first in list order is used.
            var sourceConvreter = PluginsManager.Instance.Plugins.Where(plugin => plugin.ProjectTypeId == sourceType)
                                                                 .FirstOrDefault();
            if (sourceConvreter == null)
            {
                EventsLogger.Current.InfoMessage(typeof(ChromatogramOpener),
                                                 string.Format(
                                                     "Не найден плагин для типа проектов {0}...", sourceType));
                return -1;
            }
            var chro = sourceConvreter.GetChromatogramsByPath(projectPath, new List<string>() { chromatogrmaPath }, null).FirstOrDefault();
            if (chro == null)
            {
                return -1;
            }
            return chro.CalibrationChromatograms.Count;

        }

        /// <summary>
        /// Results keep the order in which the source plugin yields chromatograms, and each entry
        /// is whatever the target's SaveChromatogramToNativeObject returns, untyped.
        /// </summary>
        [Obsolete("Беспонтовый подход!")]
        public static List<object> GetNativeChromatograms(int sourceType,
                                                      int targetType,
                                                      string projectPath,
                                                      List<string> chromatograms,
                                                      bool saveCalibrationChromatograms,
                                                      bool saveCalculationChromatograms,
                                                      ProgressEventHandler progress)
        {
            var nativeChromatograms = new List<object>();
            var sourceConvreter = PluginsManager.Instance.Plugins.Where(plugin => plugin.ProjectTypeId == sourceType)
                                                                 .FirstOrDefault();
            if (sourceConvreter == null)
            {
                EventsLogger.Current.InfoMessage(typeof(ChromatogramOpener),
                                                 string.Format(
                                                     "Не найден плагин для типа проектов {0}...", sourceType));
                return nativeChromatograms;
            }

            // The as-cast makes a plugin with targetType that does not implement INativeSaveable
            // count the same as no plugin at all.
            var targetConverter = PluginsManager.Instance.Plugins.Where(plugin => plugin.ProjectTypeId == targetType).
                                                                  FirstOrDefault() as INativeSaveable;
            if (targetConverter == null)
            {
                EventsLogger.Current.InfoMessage(typeof(ChromatogramOpener),
                                                 string.Format(
                                                     "Не найден плагин для типа проектов {0}...", targetType));
                return nativeChromatograms;
            }

            // ToArray reads every chromatogram before the first one is saved; with three
            // chromatograms, progress receives 1, 2 and 3.
            var chromatogramsEnumerator = sourceConvreter.GetChromatogramsByPath(projectPath, chromatograms, null).ToArray();
            foreach (var chromatogramBase in chromatogramsEnumerator)
            {
                nativeChromatograms.Add((targetConverter).SaveChromatogramToNativeObject(chromatogramBase,
                                                                                       saveCalibrationChromatograms, saveCalculationChromatograms));
                if (progress != null) progress(nativeChromatograms.Count);
            }
            return nativeChromatograms;
        }

        /// <summary>
        /// Picks the source plugin by file extension, not by type id; an empty project path returns
        /// null without logging.
        /// </summary>
        public static ChromatogramBase GetChromatogram(
            string projectPath,
            string chromatogramPath)
        {
            if (string.IsNullOrEmpty(projectPath))
            {
                return null;
            }

            var sourceConvreter = PluginsManager.Instance.GetPlugin(projectPath, chromatogramPath);
            if (sourceConvreter == null)
            {
                EventsLogger.Current.InfoMessage(typeof(ChromatogramOpener),
                                                 "Не найден плагин для источник...");
                return null;
            }
            return sourceConvreter.GetChromatogramByPath(projectPath,
                                                               chromatogramPath);
             
        }

        private static IConverterPlugin GetPlugin(this PluginsManager pluginsManager, string projectPath, string chromatogramPath)
        {
            // Each plugin Extension entry is compared, case-insensitively, with "*" plus the
            // extension of either path. For example, "run.CHRX" gives "*.CHRX", which matches an
            // entry "*.chrx". The first plugin in list order wins, even if it matched only the
            // project extension. A path with no extension gives just "*".
            return pluginsManager.Plugins.Where(plugin => plugin.Extension.Any(e => e.IsEqualsString("*" + Path.GetExtension(chromatogramPath)) || e.IsEqualsString("*" + Path.GetExtension(projectPath)))).FirstOrDefault();
        }

        private static IConverterPlugin GetPlugin<T>(this PluginsManager pluginsManager)
        {
            // Requires exact type equality, so a plugin whose native type is a subclass of T is
            // not chosen.
            return
                pluginsManager.Plugins.Where(
                    plugin => plugin is INativeSaveable && ((INativeSaveable)plugin).NativeChromatogramType == typeof(T)).FirstOrDefault();
        }

        /// <summary>
        /// The source plugin is chosen from the first path's extension only, and the same plugin
        /// then reads all the paths. The (T) cast depends on the chosen plugin returning T objects;
        /// otherwise it throws InvalidCastException.
        /// </summary>
        public static List<T> GetChromatograms<T>(string projectPath, 
                                                      List<string> chromatograms,
                                                      bool saveCalibrationChromatograms,
                                                      bool saveCalculationChromatograms, ProgressEventHandler progress)
        {
            var nativeChromatograms = new List<T>();
            // A null list and an empty list both give an empty result without logging, and they
            // are checked before projectPath.
            if (chromatograms == null)
            {
                return nativeChromatograms;
            }
            if (!chromatograms.Any())
            {
                return nativeChromatograms;
            }

            if (string.IsNullOrEmpty(projectPath))
            {
                return nativeChromatograms;
            }

            var sourceConvreter = PluginsManager.Instance.GetPlugin(projectPath, chromatograms[0]);
            if (sourceConvreter == null)
            {
                EventsLogger.Current.InfoMessage(typeof(ChromatogramOpener),
                                                 "Не найден плагин для источник...");
                return nativeChromatograms;
            }
             

            var targetConverter = PluginsManager.Instance.GetPlugin<T>() as INativeSaveable;
            if (targetConverter == null)
            {
                EventsLogger.Current.InfoMessage(typeof(ChromatogramOpener),
                                                 string.Format(
                                                     "Не найден плагин для типа хроматограмм типа {0}...", typeof(T).ToString()));
                return nativeChromatograms;
            }

            var chromatogramsEnumerator = sourceConvreter.GetChromatogramsByPath(projectPath, chromatograms, null).ToArray();
            foreach (var chromatogramBase in chromatogramsEnumerator)
            {
                nativeChromatograms.Add((T)((targetConverter).SaveChromatogramToNativeObject(chromatogramBase,
                                                                                       saveCalibrationChromatograms, saveCalculationChromatograms)));
                if (progress != null) progress(nativeChromatograms.Count);
            }
            return nativeChromatograms;
        }

        /// <summary>
        /// Возвращает массив наименований каналов.
        /// </summary>
        public static IEnumerable<string> GetChannelsNames(string projectPath, string chromatogamPath)
        {
            // The plugin is matched by extension, and the channel names come from the project it
            // opens; a missing plugin or project gives an empty array.
            var sourceConvreter = PluginsManager.Instance.GetPlugin(projectPath,chromatogamPath);
            if (sourceConvreter == null)
            {
                EventsLogger.Current.InfoMessage(typeof(ChromatogramOpener),
                                                 "Не найден плагин для источник...");
                return new string[0];
            }
            var project = sourceConvreter.GetProjectByPath(projectPath);
            if (project == null)
            {
                return new string[0];
            }
            return project.GetChannelsNames(chromatogamPath);
        }

        private static bool IsEqualsString(this string self, string apponent)
        {
            // If either side is null or empty, the result is false, so two empty strings are never
            // equal here.
            if (string.IsNullOrEmpty(self))
            {
                return false;
            }
            if (string.IsNullOrEmpty(apponent))
            {
                return false;
            }
            // ToUpper uses the current culture, so the match can depend on the thread's culture
            // settings.
            return self.ToUpper() == apponent.ToUpper();
        }

        /// <summary>
        /// Проводит конвертацию хроматограммы, лежащей по пути chromatogramPath
        /// </summary>
        /// <param name="chromatogramPath">Путь хроматограммы</param>
        public static string ConvertChromatogram<T>(string projectPath, string chromatogramPath )
        {
            var chromatogram = GetChromatogram(projectPath,
                                               chromatogramPath);
            if (chromatogram == null)
            {
                return null;
            }
            var targetConverter = PluginsManager.Instance.GetPlugin<T>() as IBasicProjectPlugin;
            if (targetConverter == null)
            {
                return null;
            }
            var template = targetConverter.CreateProject(Path.GetFileNameWithoutExtension(projectPath));
            var  converter = new ChromatogramsConverter(new List<ChromatogramBase>() {chromatogram}, template);
            string result = null;
            // The handler is attached before ConvertAsync starts, so an early event is not missed.
            converter.ChromatogramConverted += (sender, e) =>
                                                   {
                                                       var chr = sender as ChromatogramBase;

                                                       result = chr == null ? null : chr.Path;
                                                   };
            converter.ConvertAsync(false);
            // Without this wait, the method would return before the handler has set result.
            converter.IsConvertionFinished.WaitOne();
            return result;
        }

        /// <summary>
        /// Target and source formats for Convert; ToExtension maps every member except Unknown to
        /// an extension that includes the leading dot.
        /// </summary>
        public enum ConvertionType
        {
            Chrx,
            Anx,
            Anz,
            Cdf,
            Unknown
        }


        /// <summary>
        /// Throws ArgumentOutOfRangeException for Unknown.
        /// </summary>
        private static string ToExtension(this ConvertionType convertionType)
        {
            switch (convertionType)
            {
                case ConvertionType.Chrx:
                    return ".chrx";
                case ConvertionType.Anx:
                    return ".anx";
                case ConvertionType.Anz:
                    return ".anz";
                case ConvertionType.Cdf:
                    return ".cdf";
                default:
                    throw new ArgumentOutOfRangeException("convertionType", convertionType, null);
            }
        }

        /// <summary>
        /// Matching ignores case and expects the dot, so ".CDF" maps to Cdf while "cdf" maps to
        /// Unknown.
        /// </summary>
        private static ConvertionType ToConvertionType(this string extension)
        {
            // Unknown has no extension and makes ToExtension throw, so the loop skips it; an
            // extension with no match returns Unknown.
            foreach (var conv in Enum.GetValues(typeof (ConvertionType)).OfType<ConvertionType>()) 
            {
                if (conv != ConvertionType.Unknown && ToExtension(conv).Equals(extension, StringComparison.InvariantCultureIgnoreCase))
                {
                    return conv;
                }
            }
            return ConvertionType.Unknown;
        }

        /// <summary>
        /// Конвертирует без создания проекта.
        /// </summary>
        public static string Convert(
            string sourceChromatogram, string targetFolder, ConvertionType targetType, object additionalData = null)
        {

            // sourceConverter may be null at this point; it is only checked on the generic path
            // below, so the CDF and chrx branches do not need a plugin.
            var sourceConverter = PluginsManager.Instance.GetPluginByExtension(Path.GetExtension(sourceChromatogram));
            var sourceSubType = (ToConvertionType(Path.GetExtension(sourceChromatogram)));
            // For CDF to chrx, the MSD converter runs first, and the chromatogram converter runs
            // only when it returns false; outFile comes from whichever ran last. The source's
            // existence is not checked in this branch.
            if (sourceSubType == ConvertionType.Cdf && targetType == ConvertionType.Chrx)
            {
                string outFile;
                if (!CdfToMsdConverter.Convert(sourceChromatogram, targetFolder, out outFile))
                {
                    CdfToChromatogramConverter.Convert(sourceChromatogram, targetFolder, out outFile);
                }
                return outFile;
            }
            if (targetType == ConvertionType.Cdf && sourceSubType == ConvertionType.Chrx)
            {
                // The output keeps the source base name with ".cdf" in the target folder, so
                // "run1.chrx" with "out" gives "out\run1.cdf".
                var targetChromatogram = Path.Combine(targetFolder, Path.GetFileNameWithoutExtension(sourceChromatogram) + ".cdf");
                if (!File.Exists(sourceChromatogram))
                {
                    return null;
                }
                var package = ChromatogramPackageSerializer.Deserialize(sourceChromatogram);
                // MSD data is written only when additionalData is given, and it is written before
                // the channel data, to the same target path.
                if (additionalData != null)
                {
                    MsdToCdfConverter.ConvertToCDF(targetChromatogram, package.Chromatogram.AnalyseDate, additionalData);
                }
                // Channel data is written only if at least one channel is integrable; the target
                // path is returned whichever of the two writers ran.
                if (package.Chromatogram.Channels.Any(ch => ch.IsIntegrable))
                {
                    ChromatorgamToCdfConverter.Convert(package.Chromatogram, targetChromatogram);
                }
                return targetChromatogram;
            }

            // Reached for every other format pair; an Unknown target makes ToExtension throw here,
            // before any file check.
            var targetConverter = PluginsManager.Instance.GetPluginByExtension(targetType.ToExtension());

            if (!File.Exists(sourceChromatogram) || sourceConverter == null || targetConverter == null)
            {
                return null;
            }
            // When one plugin handles both extensions, the file is copied under its own name.
            // File.Copy without overwrite throws if that file already exists in targetFolder.
            if (targetConverter== sourceConverter)
            {
                var target = Path.Combine(targetFolder, Path.GetFileName(sourceChromatogram) ?? "");
                File.Copy(sourceChromatogram, target);
                return target;
            }

            // The source is loaded through its plugin's instance, then carried into the target
            // instance as XML, so only data that passes through ToXml/FromXml reaches the output.
            var sourceChromatogramObject = sourceConverter.GetChromatogramInstance();
            sourceChromatogramObject.FromNativeWithDelay(sourceChromatogram, null);
            var tartegetChromatogram = targetConverter.GetChromatogramInstance();
            tartegetChromatogram.FromXml(sourceChromatogramObject.ToXml(null));
            // The passport name keeps the source file name with its extension, for example
            // "run1.anx".
            tartegetChromatogram.Passport.Name = Path.GetFileName(sourceChromatogram);
            // ToNative runs inside the scope returned by SecureUser.TryImpersonate, which is
            // disposed after the write returns.
            using (SecureUser.TryImpersonate())
            {
                tartegetChromatogram.ToNative(new ProjectDataPack()
                {
                    ProjectPath = targetFolder
                });
            }
            // Returns the path the target instance holds after ToNative, not one computed here.
            return tartegetChromatogram.Path;
        }

    }
}
