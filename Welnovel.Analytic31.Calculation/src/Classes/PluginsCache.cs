/*
 * Finds calculation plugins and keeps a cache file per UI language of what was found, so a later
 * start can build plugin lists without creating plugin instances. LoadPlugins scans the program
 * folder and its Processes subfolder, and Load creates each public non-interface class that
 * implements the process or edit plugin interface. LoadPlugins publishes the results in Processes,
 * Edits and the two error lists, then passes the instances to Save, which writes them as
 * PluginCache entries in compressed JSON. LoadCache reads that file back and fills the same lists
 * with CacheProcessPlugin and CacheEditPlugin wrappers. PassportFieldsInfo is filled on both paths
 * and read by the passport queries.
 */
namespace Welnovel.Analytic31.Calculation.Classes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Analytic31.CommonClasses.UI;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;

    /// <summary> Кэш плагинов. </summary>
    public static class PluginsCache
    {
        /// <summary>
        /// Subfolder of the program folder that LoadPlugins searches at every depth and that
        /// LoadCache also checks the cache file against.
        /// </summary>
        public const string SubDir = "Processes";
        /// <summary>
        /// Prefix of the cache file name; DeleteCache passes only this prefix to ExtensionsCache.
        /// </summary>
        private const string StartFileName = "Plugins";

        /// <summary> Информация от плагинах, которые сохранены в кэше.  </summary>
        static PluginsCache()
        {
            // Created here so that Clear and the lookups never meet a null dictionary, whichever
            // load runs first.
            PassportFieldsInfo = new Dictionary<string, string>();

            // The file name carries the UI language, for example Plugins-en.info for English,
            // because Load drops plugins by language and the saved list therefore depends on it.
            SavedPluginsInfoFileName = Path.Combine(Paths.SecureCacheDataRoot,
                string.Format("{0}-{1}.info", StartFileName, Language.TwoLetterISOLanguageName));
        }

        /// <summary> Какие плагины поддерживают формирование паспортных полей. Карта (Id, Input ):  </summary>
        private static Dictionary<string, string> PassportFieldsInfo { get; set; }

        /// <summary> Получить список плагинов которые поддерживают формирование паспорта. </summary>
        /// <returns> Список плагинов которые поддерживают формирование паспорта:  </returns>
        public static IEnumerable<SupportProjectBase> GetPassportFieldsPlugin()
        {
            // This is an iterator, so the dictionary and Processes are read only as the caller
            // enumerates. An Id that has passport data but no loaded process is skipped. Processes
            // must already be set by LoadCache or LoadPlugins whenever PassportFieldsInfo has
            // entries.
            foreach (var pair in PassportFieldsInfo)
            {
                var process = Processes.FirstOrDefault(a => a.Id == pair.Key);
                if (process != null)
                {
                    yield return new SupportProjectBase(process.Name, process.Icon, pair.Value);
                }
            }
        }

        /// <summary> Получить плагин который поддерживает формирование паспорта. </summary>
        /// <returns> Плагин который поддерживает формирование паспорта:  </returns>
        public static SupportProjectBase GetPassportFieldPlugin(string id)
        {
            string input;
            // Null comes back in two cases: the id has no passport entry, or no loaded process
            // carries that id.
            if (!PassportFieldsInfo.TryGetValue(id, out input))
            {
                return null;
            }

            var process = Processes.FirstOrDefault(a => a.Id == id);
            if (process == null)
            {
                return null;
            }

            return new SupportProjectBase(process.Name, process.Icon, input);
        }

        /// <summary> Содержит имя файла с которых формируется список плагинов. </summary>
        public static string SavedPluginsInfoFileName { get; private set; }

        /// <summary> Загрузить кэш плагинов. </summary>
        /// <returns> Загружен ли кэш. </returns>
        public static bool LoadCache()
        {
            // инициализация
            PassportFieldsInfo.Clear();

            // PassportFieldsInfo was cleared just above. Every false return below therefore leaves
            // passport data empty, while Processes and Edits keep whatever an earlier load put
            // there.
            var exePath = Paths.ExePath;
            var fileName = SavedPluginsInfoFileName;

            if (!File.Exists(fileName))
            {
                StaticLog.LogInfo("Файл кэша не найден {0}", fileName);
                // No cache file exists yet for this language, for example before any Save; nothing
                // is published.
                return false;
            }

            // Путь по умолчанию
            var processesPath = Path.Combine(exePath, SubDir);

            // Пути указывают не туда?
            if (!ExtensionsCache.CheckCacheIsValid(fileName, exePath) ||
                !ExtensionsCache.CheckCacheIsValid(fileName, processesPath))
            {
                // ExtensionsCache.CheckCacheIsValid rejected the file against the program folder
                // or against the Processes folder; both checks must pass before the file is read.
                StaticLog.LogInfo("Кэш устарел {0}", fileName);
                return false;
            }

            try
            {
                StaticLog.LogInfo("Загрузка плагинов из кэша {0}", fileName);

                var list = default(PluginCache[]);
                // GetAccess runs the deserialization inside its own file-access handling and
                // returns false when it could not. The list is assigned only inside the callback.
                if (!Utils.GetAccess(fileName, () =>
                {
                    list = Serializer.DeserializeFromCompressedJSON<PluginCache[]>(fileName);
                }))
                {
                    StaticLog.LogError("Неудалось получить доступ к файлу кэша {0}", fileName);
                    return false;
                }

                // некорректный кэш 
                if (!CheckCacheIsValid(list))
                {
                    // Reached when the first entry's process file is not under the program path,
                    // or when the file holds no entries at all.
                    StaticLog.LogInfo("Кэш указывает не туда");
                    return false;
                }

                // Entries become wrapper objects, not loaded assemblies. One entry can yield both
                // a process wrapper and an edit wrapper, because Save merges both kinds under a
                // shared Id.
                var processList = new List<IProcessPlugin>();
                var editList = new List<IEditPlugin>();

                foreach (var cache in list)
                {
                    if (!string.IsNullOrEmpty(cache.FileNameProcess))
                    {
                        // ProcessType values other than Default and Init add no process wrapper
                        // for the entry.
                        switch (cache.ProcessType)
                        {
                            case ProcessType.Default:
                                processList.Add(new CacheProcessPlugin(cache));
                                break;
                            case ProcessType.Init:
                                // Only Init entries restore passport data. This matches
                                // FillPassportFields, which records it only for IPluginInit
                                // processes.
                                var s = cache.PassportFields;
                                if (!string.IsNullOrEmpty(s))
                                {
                                    PassportFieldsInfo[cache.Id] = s;
                                }

                                processList.Add(new CacheInitProcessPlugin(cache));
                                break;
                        }

                    }

                    if (!string.IsNullOrEmpty(cache.FileNameEdit))
                    {
                        // EditType values other than Default and Single add no edit wrapper.
                        switch (cache.EditType)
                        {
                            case EditType.Default:
                                editList.Add(new CacheEditPlugin(cache));
                                break;
                            case EditType.Single:
                                editList.Add(new CacheSingleEditPlugin(cache));
                                break;
                        }
                    }
                }

                // The lists are swapped in only after every entry has been handled, so an
                // exception inside the loop leaves the previous lists in place.
                Processes = processList;
                Edits = editList;
                // This path loads no assemblies, so there are no load errors to report; the error
                // lists become empty rather than null.
                EditErrors = new List<string>();
                ProcessesErrors = new List<string>();
                StaticLog.LogInfo("Загрузка плагинов из кэша завершена (Process={0} Edit={1})", processList.Count, editList.Count);
                return true;
            }
            catch (Exception e)
            {
                // Any failure while reading or building the entries is logged and ends in a false
                // result.
                StaticLog.Log(e, true);
            }

            return false;
        }

        /// <summary> Определить является ли Кэш корректным. </summary>
        /// <param name="list"> Кэша. </param>
        /// <returns> Является ли Кэш корректным. </returns>
        private static bool CheckCacheIsValid(PluginCache[] list)
        {
            // Select is lazy and FirstOrDefault stops after one element, so only the first entry's
            // FileNameProcess is tested and an empty array gives false. For a first entry under
            // the program folder and a second one elsewhere, the result is true.
            return list.Select(pluginCache => Paths.IsExePath(pluginCache.FileNameProcess)).FirstOrDefault();
        }

        /// <summary> Перезагрузить плагины из подпапки Processes. </summary>
        public static void LoadPlugins()
        {
            // инициализация
            PassportFieldsInfo.Clear();

            StaticLog.LogInfo("Загрузка плагинов...");

            var exePath = Paths.ExePath;

            // Collects each created instance with its DLL path, so that Save can write the cache
            // after the scan.
            var result = new List<Extensions.LoadedInfo>();
            // Each candidate class is tested against the process interface first, then against the
            // edit interface.
            var resultType = new[] { typeof(IProcessPlugin), typeof(IEditPlugin) };

            var processList = new List<IProcessPlugin>();
            var editList = new List<IEditPlugin>();

            var processErrors = new List<string>();
            var editErrors = new List<string>();

            // Плагины обработки расчётов
            if (Directory.Exists(exePath))
            {
                // The program folder is searched only at its top level, the Processes subfolder at
                // all depths. If the program folder is missing, the lists stay empty and an empty
                // cache is still saved, which LoadCache later rejects because it holds no entries.
                Load(Directory.EnumerateFiles(exePath, "*.dll", SearchOption.TopDirectoryOnly), resultType, result, processList, editList, processErrors, editErrors);

                var path = Path.Combine(exePath, SubDir);
                if (Directory.Exists(path))
                {
                    Load(Directory.EnumerateFiles(path, "*.dll", SearchOption.AllDirectories), resultType, result, processList, editList, processErrors, editErrors);
                }
            }

            // Плагины визуализации
            Processes = processList;
            Edits = editList;

            ProcessesErrors = processErrors;
            EditErrors = editErrors;
            StaticLog.LogInfo("Загрузка плагинов завершена (Process={0}|{1} Edit={2}|{3})",
                processList.Count, processErrors.Count,
                editList.Count, editErrors.Count);

            // Save runs after the lists are published and writes the cache file for the current
            // language.
            Save(result);
        }

        private static string GetType(object value)
        {
            // Type tag for the passport string: double, bool or int, and string for everything
            // else, null included.
            if (value is double)
            {
                return "double";
            }

            if (value is bool)
            {
                return "bool";
            }

            if (value is int)
            {
                return "int";
            }

            return "string";
        }

        private static string ToString(object value)
        {
            // Value text for the passport string. Numbers use the invariant culture, so 1.5 is
            // written as 1.5 under any locale, and true and false become 1 and 0. Null and any
            // other type, strings included, become an empty value.
            if (value == null)
            {
                return string.Empty;
            }

            if (value is double)
            {
                return ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }

            if (value is int)
            {
                return ((int)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            return string.Empty;
        }



        /// <summary> Загрузить плагины. </summary>
        /// <param name="files"> Полные имена файлов. </param>
        /// <param name="loadTypes"> Типы загружаемых плагинов. </param>
        /// <param name="result"> Результат. </param>
        /// <param name="processList"> Процессы. </param>
        /// <param name="editList"> Редакторы. </param>
        private static void Load(IEnumerable<string> files,
            Type[] loadTypes,
            List<Extensions.LoadedInfo> result,
            List<IProcessPlugin> processList,
            List<IEditPlugin> editList,
            List<string> processErrors,
            List<string> editErrors)
        {
            // Only the file name suffix decides whether a DLL is tried and, on failure, which
            // error list gets the message. A DLL that ends in neither .Process.dll nor .UI.dll is
            // never loaded.
            foreach (var fileName in files)
            {
                // это процессы обработки?
                var isProcess = fileName.EndsWith(".Process.dll", StringComparison.InvariantCultureIgnoreCase);

                // это редакторы?
                var isEdit = fileName.EndsWith(".UI.dll", StringComparison.InvariantCultureIgnoreCase);

                if (isProcess || isEdit)
                {
                    try
                    {
                        // все классы которые могут быть плагинами
                        var assembly = System.Reflection.Assembly.LoadFrom(fileName);

                        // Only public classes are considered, and each one is checked against both
                        // plugin interfaces, so one class could be created once per interface it
                        // implements.
                        // Types of the file that cannot be loaded are skipped, the ones that did
                        // load are kept.
                        IEnumerable<Type> loaded;
                        try
                        {
                            loaded = assembly.GetTypes();
                        }
                        catch (System.Reflection.ReflectionTypeLoadException e)
                        {
                            loaded = e.Types.Where(t => t != null);
                        }
                        var allClasses = loaded.Where(a => a.IsPublic);
                        foreach (var allClass in allClasses)
                        {
                            // загружаем только указанные плагины
                            foreach (var loadType in loadTypes)
                            {
                                // это плагины? A type whose fields cannot be loaded (under Mono, a
                                // WPF converter beside the process) fails the check and is skipped.
                                bool isPlugin;
                                try
                                {
                                    isPlugin = loadType.IsAssignableFrom(allClass) && !allClass.IsInterface;
                                }
                                catch (TypeLoadException)
                                {
                                    isPlugin = false;
                                }
                                if (isPlugin)
                                {
                                    try
                                    {
                                        // load
                                        var o = Activator.CreateInstance(allClass);

                                        // Для сохранения текущего языка прекращаем загружать плагин
                                        var info = o as IPluginInfo;
                                        // Continue moves on to the next interface for the same
                                        // class, not to the next class. An excluded instance is
                                        // neither recorded for Save nor listed.
                                        if (info != null && Language.IsWrongName(info.Name))
                                        {
                                            StaticLog.LogInfo("Процесс исключён {0} lng={1}",
                                                info.Id, Language.TwoLetterISOLanguageName);
                                            continue;
                                        }

                                        // The DLL path kept here becomes FileNameProcess or
                                        // FileNameEdit in the cache entry.
                                        var pluginLoaded = new Extensions.LoadedInfo { Instance = o, FileName = fileName };
                                        result.Add(pluginLoaded);

                                        // plugins
                                        var p = o as IProcessPlugin;
                                        // An object that implements both interfaces is filed only
                                        // as a process plugin, once for each interface it matched.
                                        if (p != null)
                                        {
                                            processList.Add(p);

                                            // Passport fields are read right after creation, while
                                            // the real instance is at hand; the cache keeps them
                                            // with the plugin's entry.
                                            FillPassportFields(p);
                                        }
                                        else
                                        {
                                            var edit = o as IEditPlugin;
                                            if (edit != null)
                                            {
                                                editList.Add(edit);
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        (isProcess ? processErrors : editErrors).Add("Assembly: " + Path.GetFileNameWithoutExtension(fileName) + "   Plugin: " + allClass.FullName + Environment.NewLine + e);
                                        // The message names the file without its extension and the
                                        // class by its full name. Only this class is skipped; the
                                        // other classes of the assembly still load.
                                        StaticLog.Log(e, true);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        (isProcess ? processErrors : editErrors).Add("Assembly: " + Path.GetFileNameWithoutExtension(fileName) + Environment.NewLine + e);
                        // A failure to load the assembly, or any exception that escapes the class
                        // loop, skips the rest of that file. This message names only the file.
                        StaticLog.Log(e, true);
                    }
                }
            }
        }

        private static void FillPassportFields(IProcessPlugin proc)
        {
            // Only processes that implement IPluginInit can describe passport fields, because the
            // fields come from what Init adds to an empty chromatogram.
            var init = proc as IPluginInit;
            if (init == null)
            {
                return;
            }

            // A fresh PluginData with a fixed provider name is passed to Init together with empty
            // Extras. The extras the plugin adds to the chromatogram are then read back.
            var data = new PluginData();
            data.Package.Chromatogram.Provider = "Mulder";
            init.Init(data, new Extras());

            var sb = new StringBuilder();
            // Only extras whose Group starts with Input are kept. Records are joined by @ and
            // fields by |. An int extra with key W, name Width and value 3, followed by a bool
            // extra with key F, name Flag and value true, gives
            // key=W|name=Width|type=int|value=3@key=F|name=Flag|type=bool|value=1.
            foreach (var extra in data.Package.Chromatogram.Extras.Where(a => !string.IsNullOrEmpty(a.Group) && a.Group.StartsWith("Input")))
            {
                if (sb.Length > 0)
                {
                    sb.Append("@");
                }

                sb.Append(string.Format("key={0}|name={1}|type={2}|value={3}",
                    extra.Key, extra.Name, GetType(extra.Value), ToString(extra.Value)));
            }

            // A plugin that adds no Input extras gets no entry, so GetPassportFieldPlugin returns
            // null for it.
            if (sb.Length > 0)
            {
                PassportFieldsInfo[proc.Id] = sb.ToString();
            }
        }

        /// <summary> Сохранить информацию о заполненных сущностях. </summary>
        /// <param name="list"> Заполненные сущности. </param>
        internal static void Save(List<Extensions.LoadedInfo> list)
        {
            StaticLog.LogInfo("Сохранение файла кэша... {0}", SavedPluginsInfoFileName);

            // One entry per plugin Id: a process plugin and an edit plugin with the same Id fill
            // the two halves of one entry.
            var savedList = new List<PluginCache>();
            foreach (var info in list)
            {
                var processPlugin = info.Instance as IProcessPlugin;
                if (processPlugin != null)
                {
                    var s = GetSavedInfo(savedList, processPlugin.Id);
                    // When two process plugins share an Id, the later one overwrites these fields
                    // in the same entry.
                    s.Order = processPlugin.Order;
                    s.Use = processPlugin.Use;
                    s.Name = processPlugin.Name;
                    s.Icon = processPlugin.Icon;
                    s.Group = processPlugin.Group;
                    s.Description = processPlugin.Description;
                    // The stored kind decides which wrapper LoadCache builds, since LoadCache
                    // chooses it from the entry alone.
                    s.ProcessType = processPlugin is IPluginInit ? ProcessType.Init : ProcessType.Default;
                    string passportFields;
                    // Takes the passport string that FillPassportFields stored during this load;
                    // LoadCache restores it for Init entries.
                    s.PassportFields = PassportFieldsInfo.TryGetValue(processPlugin.Id, out passportFields) ? passportFields : null;
                    s.FileNameProcess = info.FileName;
                    var t = processPlugin.GetType();
                    // The wrapper's Check compares a type's full name with this value to find the
                    // plugin class inside FileNameProcess.
                    s.ProcessTypeName = t.FullName;
                }
                else
                {
                    var editPlugin = info.Instance as IEditPlugin;
                    if (editPlugin != null)
                    {
                        var s = GetSavedInfo(savedList, editPlugin.Id);
                        s.FileNameEdit = info.FileName;
                        s.EditType = editPlugin is IEditPluginSingle ? EditType.Single : EditType.Default;

                        // NeedChromatogramChart is read by name through Common.GetValue; any
                        // result other than a bool true is stored as false.
                        var value = Common.GetValue(editPlugin, "NeedChromatogramChart");
                        var need = value is bool && (bool)value;
                        s.NeedChromatogramChart = need;
                        var t = editPlugin.GetType();
                        s.EditTypeName = t.FullName;

                    }
                }
            }

            var ok = false;
            // Creating the folder and writing the file both happen inside the TryImpersonate
            // scope, which ends with the using block.
            using (Utils.TryImpersonate())
            {
                var path = Paths.SecureCacheDataRoot;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                var fileName = SavedPluginsInfoFileName;
                // A failed write is only logged, and Save returns normally.
                if (Utils.GetAccess(fileName, () => Serializer.SerializeToCompressedJSON(savedList, fileName)))
                {
                    StaticLog.LogInfo("Файл кэша сохранён {0}", fileName);
                    ok = true;
                }

                if (!ok)
                {
                    StaticLog.LogError("Неудалось сохранить файл кэша {0}", fileName);
                }
            }
        }

        /// <summary> Получить данные по плагину из списка. </summary>
        /// <param name="list"> Список плагинов. </param>
        /// <param name="id"> Идентификатор плагина. </param>
        /// <returns> Данные плагина из списка. </returns>
        private static PluginCache GetSavedInfo(List<PluginCache> list, string id)
        {
            // Linear search by Id with ==, so plugins whose Id is null also end up sharing one
            // entry.
            var s = list.FirstOrDefault(a => a.Id == id);
            if (s == null)
            {
                s = new PluginCache { Id = id };
                list.Add(s);
            }

            return s;
        }

        /// <summary> Плагины обработки. </summary>
        public static List<IProcessPlugin> Processes { get; private set; }

        /// <summary> Плагины редактирования. </summary>
        public static List<IEditPlugin> Edits { get; private set; }

        /// <summary> Ошибки загрузки плагинов обработки. </summary>
        public static List<string> ProcessesErrors { get; private set; }

        /// <summary> Ошибки загрузки плагинов редактирования. </summary>
        public static List<string> EditErrors { get; private set; }



        /// <summary> Очистить кэш данных плагинов. </summary>
        /// <returns> Очищен ли кэш. </returns>
        public static bool DeleteCache()
        {
            // ExtensionsCache receives the file name prefix rather than SavedPluginsInfoFileName.
            return ExtensionsCache.DeleteCache(StartFileName);
        }

    }
}
