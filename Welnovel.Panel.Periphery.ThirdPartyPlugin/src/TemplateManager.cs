/*
 * Keeps a live list of mode template files kept in a Mode folder under the log folder. The static
 * constructor creates the folder, writes two built-in templates from embedded resources, starts a
 * FileSystemWatcher and then loads the existing .template paths into Templates. After that, the
 * watcher's created, deleted and renamed events keep that shared collection of full paths in step
 * with the folder; these events arrive on thread-pool threads.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Periphery.ThirdPartyPlugin
{
    public static class TemplateManager
    {
        private const string ModesFolderName = "Mode";
        /// <summary>
        /// Field initializers run before the static constructor body, so this path is already set
        /// when the constructor creates the folder and the watcher.
        /// </summary>
        public static string ModesFolder = Path.Combine(EventsLogger.GetLogFolder(), ModesFolderName);
        private const string ModeTemplateExtension = ".template";

        static TemplateManager()
        {
            if (!Directory.Exists(ModesFolder))
            {
                Directory.CreateDirectory(ModesFolder);
            }


            SaveTemplates();

            Watcher = new FileSystemWatcher(ModesFolder);
            Watcher.Created += Update;
            Watcher.Deleted += Update;
            Watcher.Renamed += Update;
            Watcher.EnableRaisingEvents = true;
            foreach (var template in Directory.EnumerateFiles(ModesFolder, "*"+ModeTemplateExtension))
            {
                Templates.Add(template);
            }
        }

        private static void SaveTemplates()
        {
            SaveTemplate(Properties.Resources.HSS_86_50, "HSS 86.50");
            SaveTemplate(Properties.Resources.Master_SHS_120, "Master SHS 120");
        }

        private static void SaveTemplate(byte[] template, string name)
        {
            // Any failure is swallowed, so a folder that cannot be written does not make the
            // static constructor, and with it every use of TemplateManager, fail.
            try
            {
                var pathToSave = Path.Combine(ModesFolder, name + ModeTemplateExtension);
                // An existing file is left as it is, so a template the user has edited keeps its
                // content across starts.
                if (File.Exists(pathToSave)) return;
                using (var fs = new FileStream(pathToSave, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                {
                    fs.Write(template, 0, template.Length);
                }

            }
            catch
            {
                // ignored
            }
        }

        private static void Update(object sender, FileSystemEventArgs e)
        {
            // Only .template files count, compared without regard to case. A rename between two
            // .template names replaces the old path with the new one, so the entry is not
            // duplicated.
            if (string.Equals(Path.GetExtension(e.FullPath), ModeTemplateExtension, StringComparison.InvariantCultureIgnoreCase))
            {
                switch (e.ChangeType)
                {
                    case WatcherChangeTypes.Created:
                        Templates.Add(e.FullPath);
                        break;
                    case WatcherChangeTypes.Deleted:
                        Templates.Remove(e.FullPath);
                        break;
                    case WatcherChangeTypes.Renamed:
                        Templates.Remove(((RenamedEventArgs)e).OldFullPath);
                        Templates.Add(e.FullPath);
                        break;
                    case WatcherChangeTypes.Changed:
                    case WatcherChangeTypes.All:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private static ObservableCollection<string> _templates;
        private static readonly FileSystemWatcher Watcher;
        public static ObservableCollection<string> Templates
        {
            // The field has no initializer, so the collection is created on first use, which
            // happens inside the static constructor.
            get { 
                return _templates ?? (_templates = new ObservableCollection<string>()); 
            } 
        }
    }
}
