/*
 * Keeps an observable list of report templates: the built-in resource templates plus every .frx
 * file in the templates folder, kept in step with that folder. A file system watcher restarts a
 * one-second timer on each create, delete or rename. The timer callback then rebuilds the list by
 * comparing ids, so a burst of events causes a single rebuild. When an application is running,
 * changes to the list are marshalled to the WPF dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.Chromatogram.SmartReport.Process
{
    public class TemplatesManager : NotifyPropertyChanged
    {
        private readonly string _templatesFolder;
        private readonly ResourceReportTemplate[] _resourceTemplates;
        private readonly ObservableCollection<ReportTemplate> _templates = new ObservableCollection<ReportTemplate>();
        private readonly System.Threading.Timer _fileUpdateTimer;

        public TemplatesManager(IEnumerable<Model.ReportTemplate> resourceTemplates, string templatesFolder)
        {
            _templatesFolder = string.IsNullOrEmpty(templatesFolder)
                                   ? Analytic3DataPath.Templates
                                   : templatesFolder;
            if (!Directory.Exists(_templatesFolder))
            {
                using (SecureUser.TryImpersonate())
                {
                    Directory.CreateDirectory(_templatesFolder);
                }
            }
            _resourceTemplates = resourceTemplates.Select(rt => new ResourceReportTemplate(rt.Name, rt.Template, rt.DefaultSettings)).ToArray();
            // The timer is created without a due time, so it does not fire until FileSystemEvent
            // arms it.
            _fileUpdateTimer = new System.Threading.Timer(UpdateTemplates);
            // The list is filled before the watcher starts, so file events before this point are
            // not seen.
            BuildTemplatesCollection();

            FileSystemWatcher watcher = new FileSystemWatcher(_templatesFolder);
            watcher.IncludeSubdirectories = true;
            // Changed is not subscribed, so editing an existing file does not trigger a rebuild.
            watcher.Created += FileSystemEvent;
            watcher.Deleted += FileSystemEvent;
            watcher.Renamed += FileSystemEvent;
            watcher.EnableRaisingEvents = true;
        }

        public string TemplatesFolder
        {
            get { return _templatesFolder; }
        }

        private void FileSystemEvent(object sender, FileSystemEventArgs e)
        {
            // Rearms the timer to fire once after 1000 ms, since a period of 0 means no repeat.
            // Each new event pushes the rebuild back: three events 200 ms apart give one rebuild
            // 1000 ms after the third.
            _fileUpdateTimer.Change(1000, 0);
        }

        private void UpdateTemplates(object state)
        {
            BuildTemplatesCollection();
        }

        private void BuildTemplatesCollection()
        {
            List<ReportTemplate> templates = new List<ReportTemplate>();
            templates.AddRange(_resourceTemplates);
            templates.AddRange(GetFileTemplates(_templatesFolder));
            // The lists are compared by Id. With current {A, B} and new {B, C}, A is removed, C is
            // added, and B keeps its existing instance along with any data it has already cached.
            ReportTemplate[] remove = Templates.Where(t => templates.All(t1 => t1.Id != t.Id)).ToArray();
            ReportTemplate[] add = templates.Where(t => Templates.All(t1 => t1.Id != t.Id)).ToArray();
            // Timer callbacks run on a pool thread, so changes go through the UI dispatcher when
            // one exists, and Invoke waits for each change to finish.
            Dispatcher dispatcher = Application.Current == null ? null : Application.Current.Dispatcher;
            foreach (var template in remove)
            {
                if (dispatcher != null)
                {
                    dispatcher.Invoke(new Action(() => Templates.Remove(template)));
                }
                else
                {
                    Templates.Remove(template);
                }
            }
            foreach (var template in add)
            {
                if (dispatcher != null)
                {
                    dispatcher.Invoke(new Action(() => Templates.Add(template)));
                }
                else
                {
                    Templates.Add(template);
                }
            }
        }

        private static IEnumerable<FileReportTemplate> GetFileTemplates(string folder)
        {
            using (SecureUser.TryImpersonate())
            {
                Directory.CreateDirectory(folder);
            }
            // Only top-level .frx files are listed, and each one's Id is its full path.
            return Directory.EnumerateFiles(folder, "*.frx").Select(file => new FileReportTemplate(file));
        }

        public ObservableCollection<ReportTemplate> Templates
        {
            get { return _templates; }
        }

        public ReportTemplate this[string id]
        {
            get { return Templates.FirstOrDefault(t => t.Id == id); }
        }
    }
}
