/*
 * Keeps an observable list of report wrappers built from two sources: resource templates handed in
 * through ResourceTemplates, and .frx files found under the per-application template folder. Each
 * rebuild in PrepareReportsCollection rescans the folder, replaces the list and recreates a
 * FileSystemWatcher, whose created, deleted and renamed events then patch the list on a dispatcher
 * thread. Setting ResourceTemplates triggers a full rebuild, so the owning ReportSettings can push
 * new resource templates at any time. Every wrapper is given the same ReportSettings instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Welnovel.Chromatogram.Model.Helpers;
using System.Collections.ObjectModel;

namespace Welnovel.Chromatogram.FReport.Process
{
    public class ReportManager : NotifyPropertyChanged
    {
        #region Constants

        public const string ReportExtension = ".frx";
        private static string _templateFolderPath = Analytic3DataPath.Templates;

        #endregion

        #region Fields
        /// <summary>
        /// Replaced on each rebuild; the previous instance has raising switched off and its
        /// handlers detached first.
        /// </summary>
        private FileSystemWatcher _fileSystemWatcher;

        private IEnumerable<ResourceReportTemplate> _resourceTemplates;
        private IEnumerable<FileReportTemplate> _fileTemplates;

        private ReportSettings _settings;

        #endregion Fields

        #region Properties (5) 

        public ReportSettings Settings
        {
            get { return _settings; }
            set
            {
                SetProperty(ref _settings, value, "Settings");
            }
        }

        public IEnumerable<ResourceReportTemplate> ResourceTemplates
        {
            get { return _resourceTemplates; }
            set
            {
                SetProperty(ref _resourceTemplates, value, "ResourceTemplates");

                // Any new resource list rebuilds Reports from scratch, which also rescans the
                // folder and recreates the watcher.
                PrepareReportsCollection();
            }
        }

        public IEnumerable<FileReportTemplate> FileTemplates
        {
            get { return _fileTemplates; }
            set
            {
                SetProperty(ref _fileTemplates, value, "FileTemplates");
            }
        }

        public string TemplateFolderPath
        {
            // Templates root joined with the entry assembly's name, so each host application gets
            // its own subfolder, e.g. <Templates>/MyApp.
            get { return Path.Combine(_templateFolderPath, Assembly.GetEntryAssembly().GetName().Name); }
        }

        /// <summary>
        /// Returns whichever collection _reports currently holds; rebuilds swap in a new instance
        /// and raise a change for Reports, so bindings must re-read the property rather than keep
        /// the old collection.
        /// </summary>
        public ObservableCollection<ReportWrapper> Reports => _reports;


        ObservableCollection<ReportWrapper> _reports = new ObservableCollection<ReportWrapper>();

        #endregion Properties

        #region Constructors (1) 

        internal ReportManager(ReportSettings settings)
        {
            // Settings is assigned first because each wrapper created during the rebuild receives
            // it; ResourceTemplates is still null here, so only file templates are listed.
            Settings = settings;
            PrepareReportsCollection();
        }

        #endregion Constructors

        #region Methods

        private void FileSystemEvent(object sender, FileSystemEventArgs e)
        {
            (Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher).Invoke(new Action(() =>
                {
                    // Only .frx paths, compared case-insensitively, affect the list; other files
                    // in the folder are ignored.
                    if (string.Equals(Path.GetExtension(e.FullPath), ReportExtension, StringComparison.InvariantCultureIgnoreCase))
                    {
                        switch (e.ChangeType)
                        {
                            case WatcherChangeTypes.Created:
                                Reports.Add(new ReportWrapper(new FileReportTemplate(
                                                                  Path.GetFileNameWithoutExtension(e.FullPath), e.FullPath), Settings));
                                break;
                            case WatcherChangeTypes.Deleted:
                                // The path match is exact and case-sensitive, and resource-based
                                // wrappers are skipped; an unmatched delete leaves the list
                                // unchanged.
                                ReportWrapper report = Reports.FirstOrDefault(r => r.ReportTemplate is FileReportTemplate && e.FullPath == ((FileReportTemplate)r.ReportTemplate).Path);
                                if (report != null)
                                    Reports.Remove(report);
                                break;
                            case WatcherChangeTypes.Renamed:
                                // A rename is handled by a full rebuild rather than by editing the
                                // single entry.
                                _reports = new ObservableCollection<ReportWrapper>();
                                PrepareReportsCollection();
                                RaisePropertyChanged("Reports");
                                break;
                        }
                    }
                }));
        }

        private void PrepareFileTemplates()
        {
            if (!Directory.Exists(TemplateFolderPath))
                Directory.CreateDirectory(TemplateFolderPath);

            // Deferred query: the directory and its subfolders are enumerated again, producing new
            // FileReportTemplate objects, each time FileTemplates is iterated.
            FileTemplates = from file in Directory.EnumerateFiles(TemplateFolderPath, "*" + ReportManager.ReportExtension, SearchOption.AllDirectories)
                                   select new FileReportTemplate(Path.GetFileNameWithoutExtension(file), file);

            if (_fileSystemWatcher != null)
            {
                _fileSystemWatcher.EnableRaisingEvents = false;

                _fileSystemWatcher.Created -= FileSystemEvent;
                _fileSystemWatcher.Deleted -= FileSystemEvent;
                _fileSystemWatcher.Renamed -= FileSystemEvent;
            }

            // Watches subfolders too, matching the recursive search above; Changed is not
            // subscribed, so edits to an existing file do not update the list.
            _fileSystemWatcher = new FileSystemWatcher(TemplateFolderPath) { IncludeSubdirectories = true };

            _fileSystemWatcher.Created += FileSystemEvent;
            _fileSystemWatcher.Deleted += FileSystemEvent;
            _fileSystemWatcher.Renamed += FileSystemEvent;

            _fileSystemWatcher.EnableRaisingEvents = true;
        }

        private void PrepareReportsCollection()
        {
            // A fresh collection is created instead of clearing the old one; resource wrappers are
            // added first, followed by file wrappers.
            _reports = new ObservableCollection<ReportWrapper>();
            var newReports = new List<ReportWrapper>();

            PrepareFileTemplates();

            if (ResourceTemplates != null)
            {
                newReports.AddRange(
                    from resourceReportTemplate in ResourceTemplates
                    select new ReportWrapper(resourceReportTemplate, Settings));
            }

            if (FileTemplates != null)
            {
                newReports.AddRange(
                    from fileReportTemplate in FileTemplates
                    select new ReportWrapper(fileReportTemplate, Settings));
            }

            foreach (ReportWrapper report in newReports)
            {
                Reports.Add(report);
            }

            RaisePropertyChanged("Reports");
        }

        public ReportWrapper GetReport(string id)
        {
            // Matches on template Id with ordinal string equality; returns null when no wrapper
            // has that Id, and the first match when several do.
            return Reports.FirstOrDefault(r => r.ReportTemplate.Id == id);
        }

        #endregion Methods
    }
}
