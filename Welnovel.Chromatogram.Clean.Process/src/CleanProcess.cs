/*
 * Clears out stale files from the current project's hidden .chromatograms folder as an analytic
 * plugin step. Run reads the settings and stops unless they say a run is due. It then collects
 * files older than the configured number of days, skipping chromatogram packages that are
 * calibrations or whose properties cannot be read. DoAction moves or deletes each collected file.
 * Run logs the success and error counts and saves the run time, which throttles the next run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Analytic3;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Chromatogram.Clean.Process.Properties;

namespace Welnovel.Chromatogram.Clean.Process
{
    [PluginExport(Id)]
    public class CleanProcess : IProcessPlugin
    {

        #region Implementation of IPluginMetadata

        public const string Id = "Rennodex.Chromatogram.Clean.Process";
        string IPluginMetadata.Id => Id;

        #endregion

        /// <summary>
        /// Gets the use of the plugin.
        /// </summary>
        public const PluginUse Use = PluginUse.Analytic;

        int IPluginInfo.Order { get; }

        /// <summary>
        /// Gets the use of the plugin.
        /// </summary>
        PluginUse IPluginInfo.Use => PluginUse.Analytic;

        string IPluginInfo.Name => Resources.CleanProcess_Name;

        public string Icon => Properties.Resources.Plugin_Icon;

        public string Group => Properties.Resources.CleanProcess_Group;

        public string Description => Resources.CleanProcess_Description;

        public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            try
            {
                using (SecureUser.TryImpersonate())
                {
                    // NeedExecute is true when EveryCalc is set or more than a day has passed
                    // since LastActionTime.
                    var processSettings = new CleanProcessSettings(Id, data, settings);
                    if(!processSettings.NeedExecute)
                        return;

                    // Папка текущего проекта
                    var projectPath = Path.Combine(ProjectManager.GetProjectPath(Analytic3.Core.GetFileName(data.Package.Chromatogram)), ".chromatograms");
                    if(projectPath==null)
                        return;

                    // Taken once, so every file is aged against the same moment, in UTC like
                    // GetLastWriteTimeUtc below.
                    var nowTime = DateTime.UtcNow;
                    var acceptedFile = new List<FileInfo>();
                    // File.Move does not create directories, so the target folder must exist
                    // first.
                    if(processSettings.Action==ActionType.Move && !Directory.Exists(processSettings.StoreFolder))
                        Directory.CreateDirectory(processSettings.StoreFolder);

                    foreach (var fileName in Directory.EnumerateFiles(projectPath, "*"))
                    {
                        var fileTime = File.GetLastWriteTimeUtc(fileName);
                        // The comparison is strict: with the default 60 days, a file written 60.5
                        // days ago is collected, but one written exactly 60 days ago is not.
                        if((nowTime -fileTime).TotalDays>processSettings.DayToDelete)
                        {
                            if (Analytic3.Logic.IsChromatogram(fileName))
                            {
                                var properties = ChromatogramPackageSerializer.Properties(fileName);
                                if (properties == null || properties.Purpose == ChromatogramPurpose.Calibration)
                                    continue;
                            }
                            // Non-chromatogram files are collected by age alone, with their write
                            // date kept as yyyy-MM-dd text.
                            acceptedFile.Add(new FileInfo(fileName, fileTime.ToString("yyyy-MM-dd")));
                        }
                    }

                    int successCount = 0;
                    int errorCount = 0;
                    foreach (var fileInfo in acceptedFile)
                    {
                        // The whole list is passed so DoAction can check whether a side file's
                        // package is also going; NotNeedDelete is counted in neither total.
                        switch (DoAction(processSettings, fileInfo, acceptedFile))
                        {
                            case ActionResult.Success:
                                successCount++;
                                break;
                            case ActionResult.ErrorDelete:
                                errorCount++;
                                break;
                        }
                    }
                    log.Info(string.Format(Resources.CleanProcess_Info, successCount, errorCount));
                    // Local time, matching NeedExecute; an exception before this line leaves the
                    // old time, so the next call tries again.
                    processSettings.LastActionTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                // Failures such as a missing project folder are logged instead of being thrown to
                // the host.
                log.Error(ex.ToString());
            }
        }

        private enum ActionResult
        {
            Success,
            NotNeedDelete,
            ErrorDelete
        }

        private ActionResult DoAction(CleanProcessSettings settings, FileInfo fileInfo, IEnumerable<FileInfo> delList)
        {
            var fileName = fileInfo.Name;
            // A non-chromatogram file belongs to the .chrx of the same name: sample.bak is kept
            // while sample.chrx exists and is not in delList.
            if (!Analytic3.Logic.IsChromatogram(fileName))
            {
                var mainFile = Path.ChangeExtension(fileName, ".chrx");
                // Both names pass through ToLowerEx before they are compared.
                if(File.Exists(mainFile))
                    if(!delList.Any(a=>Analytic3.Core.ToLowerEx(a.Name) == Analytic3.Core.ToLowerEx(mainFile)))
                        return ActionResult.NotNeedDelete;
            }
            try
            {
                switch (settings.Action)
                {
                    case ActionType.Move:
                        var folder = settings.StoreFolder;
                        // The file keeps its name in StoreFolder; File.Move throws if that name
                        // already exists there, which is reported as ErrorDelete.
                        File.Move(fileName, Path.Combine(folder, Path.GetFileName(fileName)));
                        break;
                    case ActionType.Delete:
                        File.Delete(fileName);
                        break;
                }
                return ActionResult.Success;
            }
            catch (Exception)
            {
                // A failure on one file does not stop the rest of the list.
                return ActionResult.ErrorDelete;
            }
        }

        public void Init(PluginData data, Extras settings)
        {
            var processSettings = new CleanProcessSettings(Id, data, settings);
        }

        public void Clear(PluginData data)
        {
        }

        /// <summary>
        /// Shadows System.IO.FileInfo inside this class; DoAction reads only Name.
        /// </summary>
        public class FileInfo
        {
            public string Name { get; private set; }
            public string ValerasFolder { get; private set; }

            public FileInfo(string name, string valerasFolder)
            {
                Name = name;
                ValerasFolder = valerasFolder;
            }
        }
    }
}
