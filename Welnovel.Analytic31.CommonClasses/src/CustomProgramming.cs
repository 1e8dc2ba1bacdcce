/*
 * Manages user-written process scripts kept as .cs files in one folder. Each file is paired with a
 * CustomProcessInfo and a CustomProcess wrapper, held in two observable collections. The
 * constructor fills both collections from the folder. It then either restores each process from a
 * compressed JSON cache file in that folder, or, when the cache is stale, unreadable or missing an
 * entry, refreshes every process from its plugin and rewrites the cache. WasCompiled rewrites the
 * cache and raises CustomProcessWasCompiled, and one shared instance is reached through Instance
 * once InitInstance has run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.CommonClasses.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
    public class CustomProgramming
    {
        /// <summary>
        /// ProcessesUtils reads this shared instance when it searches custom processes, and it
        /// stays null until InitInstance runs, so InitInstance must be called first.
        /// </summary>
        public static CustomProgramming Instance { get; private set; }
        public static void InitInstance(string folderPath)
        {
            // Each call builds a new instance, rescanning the folder and replacing any earlier
            // one.
            Instance = new CustomProgramming(folderPath);
        }
        private string _folder;
        private string _cacheFileName;
        public CustomProgramming(String folderPath)
        {
            // Creating the folder first lets the scan below run on an empty setup, where it simply
            // finds no files.
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);

            _folder = folderPath;
            _cacheFileName = Path.Combine(folderPath, "CustomProcessCache.info");

            var processes = Processes = new ObservableCollection<CustomProcess>();
            var customPrc = CustomProcesses = new ObservableCollection<CustomProcessInfo>();
            // Only top-level .cs files count. Each one adds an info and a wrapper built over that
            // same info, in the same order, so the two collections line up.
            foreach (var filename in Directory.EnumerateFiles(folderPath, "*.cs", SearchOption.TopDirectoryOnly))
            {
                var c = new CustomProcessInfo() { FileName = filename };
                customPrc.Add(c);
                processes.Add(new CustomProcess(c));
            }

            CustomProcessCache[] cache = null;

            // A missing, unreadable or older cache leaves cache null, and that falls through to a
            // full refresh.
            if (CheckCacheIsValid(_cacheFileName, _folder)) 
                cache = LoadCache();

            if (cache == null)
            {
                StaticLog.LogInfo(@"Обновляемся из исходного кода (компилируем всё)");
                UpdateFromPluginAndSaveCache();
                return;
            }
            
            StaticLog.LogInfo(@"Обновляемся из кэша");
            foreach (var process in processes)
            {
                // Entries are matched by Id. One missing entry, for example three files against a
                // cache holding two, drops the partial restore and refreshes every process from
                // its plugin.
                var cashed = cache.FirstOrDefault(a => a.Id == process.Id);
                if (cashed == null)
                {
                    StaticLog.LogError(@"В кэше отсутсвует информация о процессе '{0}'. (компилируем всё)", process.Id);
                    UpdateFromPluginAndSaveCache();
                    return;
                }
                process.InitFromCache(cashed);
            }
        }
        /// <summary>
        /// A failure in one process is logged and skipped so the rest still refresh, and the cache
        /// is then written for all processes from whatever state each holds.
        /// </summary>
        private void UpdateFromPluginAndSaveCache()
        {
            foreach (var process in Processes)
            {
                try
                {
                    process.UpdateInfoFromPlugin();
                }
                catch (Exception e)
                {
                    StaticLog.Log(e, true);
                }
            }
            
            UpdateAndSaveCache();
        }
        /// <summary>
        /// Builds one cache entry per process, in Processes order, and writes them as a single
        /// array that replaces the previous file.
        /// </summary>
        private void UpdateAndSaveCache()
        {
            var processes = Processes;
            var cache = new List<CustomProcessCache>();
            foreach (var process in processes)
            {
                var c = new CustomProcessCache();
                process.CopyInfoToCache(c);
                cache.Add(c);
            }
            SaveCache(cache.ToArray());
        }
        public void SaveCache(CustomProcessCache[] cache)
        {
            var fname = _cacheFileName;
            StaticLog.Log("Сохранение файла кэша... {0}", fname);
            // GetAccess runs the write and reports success as a bool, and a false result is only
            // logged, not thrown.
            if (Utils.GetAccess(fname, () =>
            {
                Serializer.SerializeToCompressedJSON(cache, fname);
            }))
            {
                StaticLog.LogInfo("Файл кэша сохранён {0}", fname);
            }
            else
            {
                StaticLog.LogError("Неудалось сохранить файл кэша {0}", fname);
            }
        }
        public CustomProcessCache[] LoadCache()
        {
            var fname = _cacheFileName;
            StaticLog.LogInfo("Загрузка кэша пользовательских процессов {0}", fname);
            CustomProcessCache[] cache = null;
            // cache is assigned inside the callback, so it only matters when GetAccess returns
            // true. Otherwise null is returned, and the constructor treats that as having no
            // cache.
            if (!Utils.GetAccess(fname, () =>
            {
                cache = Serializer.DeserializeFromCompressedJSON<CustomProcessCache[]>(fname);
            }))
            {
                StaticLog.LogError("Неудалось получить доступ к файлу кэша {0}", fname);
                return null;
            }
            return cache;
        }
        /// <summary>
        /// Valid only when both paths exist and the cache is no older than the folder's last write
        /// time. For example, a cache written at 10:05 with the folder changed at 10:07 gives
        /// false.
        /// </summary>
        public static bool CheckCacheIsValid(String cacheFileName, String directoryName)
        {
            if (!File.Exists(cacheFileName) || !Directory.Exists(directoryName)) return false;
            var cacheLM = File.GetLastWriteTimeUtc(cacheFileName);
            var dirLM = File.GetLastWriteTimeUtc(directoryName);
            return cacheLM >= dirLM;
        }
        public ObservableCollection<CustomProcessInfo> CustomProcesses { get; private set; }
        public ObservableCollection<CustomProcess> Processes { get; private set; }
        /// <summary>
        /// Returns null when no info has that Id.
        /// </summary>
        public CustomProcessInfo GetProcessInfoById(String id)
        {
            return CustomProcesses.FirstOrDefault(a => a.Id == id);
        }
        /// <summary>
        /// The cache is rewritten before the event fires, so subscribers told the Id already see a
        /// cache matching the compiled state.
        /// </summary>
        public void WasCompiled(CustomProcessInfo inf)
        {
            UpdateAndSaveCache();
            OnCustomProcessWasCompiled(inf.Id);
        }
        public event Action<String> CustomProcessWasCompiled;
        private void OnCustomProcessWasCompiled(String id)
        {
            // Copying the delegate to a local keeps it from turning null between the check and the
            // call if a handler unsubscribes meanwhile.
            var a = CustomProcessWasCompiled;
            if (a != null)
            {
                a(id);
            }
        }
        /// <summary>
        /// The file name is the given name passed through Utils.MakeFileNameValid, plus .cs, and
        /// the code starts as the sample template from resources. UpdateInfoFromPlugin runs before
        /// the wrapper is added to Processes, and the cache is not rewritten here.
        /// </summary>
        public CustomProcessInfo CreateNewCustomProcess(string name)
        {
            var customInfo = new CustomProcessInfo()
            {
                FileName = Path.Combine(_folder, Utils.MakeFileNameValid(name) + ".cs"),
            };
            customInfo.Code = Resources.SampleProcessCode;
            CustomProcesses.Add(customInfo);
            var process = new CustomProcess(customInfo);
            process.UpdateInfoFromPlugin();
            Processes.Add(process);
            return customInfo;
        }
        public void DeleteProcess(CustomProcessInfo selectedProcess)
        {
            try
            {
                CustomProcesses.Remove(selectedProcess);
                // The process is found by Id, and if none matches, Remove gets null and removes
                // nothing. Any exception, including one from File.Delete, is logged and swallowed,
                // after both collections have already been changed.
                Processes.Remove(Processes.FirstOrDefault(a => a.Id == selectedProcess.Id));
                File.Delete(selectedProcess.FileName);
            }
            catch (Exception e)
            {
                StaticLog.Log(e, false);
            }
        }
    }
}
