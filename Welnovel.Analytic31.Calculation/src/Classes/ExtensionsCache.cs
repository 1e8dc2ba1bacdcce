/*
 * Saves and restores a compressed JSON file that describes the installed extensions, so they can
 * be listed and wrapped in lazy proxies without loading their assemblies. SaveMetadata folds the
 * loaded plugins into one ExtensionCache per calculation Id and writes the file. Load reads the
 * file back, provided it is no older than the extensions folder, into LoadedInfo entries holding
 * CacheCalculation, CacheReportTemplate and settings-editor proxies. The file name carries a
 * language code, and DeleteCache removes every language variant.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.Calculation.Classes
{
    public static class ExtensionsCache
    {
        /// <summary>
        /// Returns an empty list when the folder is missing. It returns null when the cache file is
        /// absent, stale, unreadable or fails the path check, or when building the entries throws,
        /// so the two outcomes differ.
        /// </summary>
        internal static List<Extensions.LoadedInfo> Load(string folder)
        {
            if (!Directory.Exists(folder))
            {
                StaticLog.LogInfo("Директория с расширениями не найдена '{0}'", folder);
                return new List<Extensions.LoadedInfo>();
            }

            var fName = SavedExtensionInfoFileName;

            if (!File.Exists(fName))
            {
                StaticLog.LogInfo("Файл кэша не найден {0}", fName);
                return null;
            }

            if (!CheckCacheIsValid(fName, folder))
            {
                StaticLog.LogInfo("Кэш устарел {0}", fName);
                return null;
            }

            try
            {
                StaticLog.LogInfo("Загрузка расширений из кэша {0}", fName);

                ExtensionCache[] list = null;

                if (!Utils.GetAccess(fName, () => { list = Serializer.DeserializeFromCompressedJSON<ExtensionCache[]>(fName); }))
                {
                    StaticLog.LogError("Неудалось получить доступ к файлу кэша '{0}'", fName);
                    return null;
                }

                // Only the first entry's path is tested. A null list throws here, and the catch
                // below logs it.
                if (!CheckCacheIsValid(list))
                {
                    StaticLog.LogInfo("Кэш указывает не туда");
                    return null;
                }


                // For each cached calculation, entries come out in the order calculation, its
                // report templates, then its settings editor, each paired with the file it would
                // load from.
                var retList = new List<Extensions.LoadedInfo>();

                foreach (var extensionCache in list)
                {
                    retList.Add(new Extensions.LoadedInfo()
                        {
                            FileName = extensionCache.FileNameExtension,
                            Instance = new CacheCalculation(extensionCache)
                        });

                    var templates = extensionCache.ReportTemplates;

                    if (templates != null)
                    {
                        foreach (var template in templates)
                        {
                            retList.Add(new Extensions.LoadedInfo()
                                {
                                    FileName = template.FileName,
                                    Instance = new CacheReportTemplate(extensionCache.Id, template)
                                });
                        }
                    }

                    // An empty editor file name is skipped, which leaves the calculation with no
                    // editor entry.
                    if (string.IsNullOrEmpty(extensionCache.FileNameSettingsEdit))
                        continue;

                    var settings = new Extensions.LoadedInfo()
                        {
                            FileName = extensionCache.FileNameSettingsEdit
                        };

                    // The proxy class matches the interfaces SaveMetadata found on the editor. Any
                    // other enum value leaves Instance unset, but the entry is still added.
                    switch (extensionCache.SettingsEditorType)
                    {
                        case SettingsEditorType.Default:
                            settings.Instance = new CacheSettingsEditor(extensionCache);
                            break;
                        case SettingsEditorType.Report:
                            settings.Instance = new CacheSettingsEditorResult(extensionCache);
                            break;
                        case SettingsEditorType.OverrideSmartReport:
                            settings.Instance = new CacheSettingsEditorSmartReportResult(extensionCache);
                            break;
                    }

                    retList.Add(settings);
                }

                StaticLog.LogInfo("Загрузка расширений из кэша звершена ({0})", retList.Count);

                return retList;
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }

            return null;
        }

        /// <summary>
        /// Compares UTC last write times. A cache written at 10:05 is valid against a folder last
        /// changed at 10:00, while a folder change at 10:10 makes it stale.
        /// </summary>
        public static bool CheckCacheIsValid(string cacheFileName, string directoryName)
        {
            var fileCacheWrite = File.GetLastWriteTimeUtc(cacheFileName);
            var dirWrite = File.GetLastWriteTimeUtc(directoryName);

            return fileCacheWrite >= dirWrite;
        }

        public static bool CheckCacheIsValid(ExtensionCache[] list)
        {
            // Only the first entry is examined: its FileNameExtension is passed to
            // Paths.IsExePath. An empty array gives false, which Load treats as invalid.
            var containIncorrectPath = list.Select(extensionCache => Paths.IsExePath(extensionCache.FileNameExtension)).FirstOrDefault();

            return containIncorrectPath;
        }


        internal static void SaveMetadata(List<Extensions.LoadedInfo> plugins)
        {
            StaticLog.LogInfo("Сохранение файла кэша... {0}", SavedExtensionInfoFileName);

            // Plugins are grouped by calculation Id through GetSavedInfo, so a template or editor
            // may come before or after its calculation in the list.
            var folder = Paths.SecureCacheDataRoot;
            var list = new List<ExtensionCache>();

            foreach (var plugin in plugins)
            {
                var extension = plugin.Instance;
                // The casts are tried in the order calculation, report template, settings editor.
                // An object that matches an earlier one is recorded only as that, and objects that
                // match none are ignored.
                var calculation = extension as ICalculation;

                if (calculation != null)
                {
                    var calc = calculation;
                    var cache = GetSavedInfo(list, calc.Id);

                    cache.Name = calc.Name;
                    cache.Group = calc.Group;
                    cache.Icon = calc.Icon;
                    cache.CalcInView = calculation is ICalulationInView;
                    cache.FileNameExtension = plugin.FileName;
                    // The runtime type's FullName is stored because CacheCalculation.Check later
                    // accepts only that exact name.
                    cache.ExtensionTypeName = calc.GetType().FullName;

                    continue;
                }

                var template = extension as IReportTemplate;

                if (template != null)
                {
                    var templateInfo = template;
                    // Each template is attached to the entry for the calculation Id it reports,
                    // and that entry is created if needed.
                    var cache = GetSavedInfo(list, templateInfo.IdCalculation);

                    if (cache.ReportTemplates == null)
                        cache.ReportTemplates = new List<CacheRepTemplate>();

                    var cacheTemplate = new CacheRepTemplate() {FileName = plugin.FileName, Id = templateInfo.Id, Order = templateInfo.Order };

                    cacheTemplate.TypeName = templateInfo.GetType().FullName;

                    cache.ReportTemplates.Add(cacheTemplate);

                    continue;
                }

                var editor = extension as IExtensionSettingsEditor;

                if (editor != null)
                {
                    var editorInfo = editor;
                    var cache = GetSavedInfo(list, editorInfo.IdCalculation);

                    cache.FileNameSettingsEdit = plugin.FileName;
                    cache.SettingsTypeName = editorInfo.GetType().FullName;
                    // Starts at Default and is then upgraded. When an editor implements both
                    // result interfaces, OverrideSmartReport wins because it is checked last.
                    cache.SettingsEditorType = SettingsEditorType.Default;

                    if (editorInfo is IExtensionSettingsEditorResult)
                    {
                        cache.SettingsEditorType = SettingsEditorType.Report;
                    }

                    if (editorInfo is IExtensionOverrideSmartReport )
                    {
                        cache.SettingsEditorType = SettingsEditorType.OverrideSmartReport;
                    }
                }
            }

            // Folder creation and the write both happen inside the TryImpersonate scope, which the
            // using disposes afterwards.
            using (Utils.TryImpersonate())
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                var fName = SavedExtensionInfoFileName;

                if (Utils.GetAccess(fName, () => { Serializer.SerializeToCompressedJSON(list, fName); }))
                {
                    StaticLog.LogInfo("Файл кэша сохранён {0}", fName);
                    return;
                }

                StaticLog.LogError("Неудалось сохранить файл кэша {0}", fName);
            }
        }

        public static string SavedExtensionInfoFileName { get; private set; }
        private const string StartFileName = "Extensions";

        /// <summary>
        /// The name includes Language.TwoLetterISOLanguageName, so with "de" the file is
        /// Extensions-de.info under SecureCacheDataRoot.
        /// </summary>
        static ExtensionsCache()
        {
            SavedExtensionInfoFileName = Path.Combine(Paths.SecureCacheDataRoot,
                                                      StartFileName + "-" + Language.TwoLetterISOLanguageName +
                                                      ".info");
        }

        /// <summary>
        /// Finds the entry with this Id or appends a new one, so each Id appears once. A second
        /// calculation with the same Id overwrites the first one's fields.
        /// </summary>
        private static ExtensionCache GetSavedInfo(List<ExtensionCache> list, string id)
        {
            var cache = list.FirstOrDefault(a => a.Id == id);

            if (cache == null)
            {
                cache = new ExtensionCache() { Id = id};
                list.Add(cache);
            }

            return cache;
        }

        /// <summary>
        /// Uses the StartFileName prefix, so every language variant of the cache file is removed.
        /// </summary>
        public static bool DeleteCache()
        {
            return DeleteCache(StartFileName);
        }

        public static bool DeleteCache(string startFileName)
        {
            bool result = true;

            using (Utils.TryImpersonate())
            {
                // Matches every file in SecureCacheDataRoot whose name starts with the prefix, for
                // example Extensions-de.info for the prefix Extensions.
                foreach (var fName in Directory.EnumerateFiles(Paths.SecureCacheDataRoot, startFileName + "*"))
                {
                    if (!Utils.GetAccess(fName, () =>
                        {
                            if (File.Exists(fName))
                            {
                                try
                                {
                                    File.Delete(fName);
                                }
                                catch (Exception ex)
                                {
                                    StaticLog.Log(ex, false);
                                    // The lambda sets the captured result. One failure makes the
                                    // whole call return false, but the loop goes on with the
                                    // remaining files.
                                    result = false;
                                }
                            }
                        }))
                    {
                        // A false from GetAccess also counts as a failure.
                        result = false;
                    }
                }
            }

            return result;
        }
    }

}
