/*
 * Exposes a folder or a single file as a project of chromatograms and methods (.chrx and .mthx
 * files), backed by a project object that ProjectManager creates lazily from Path. When Path is a
 * file, FirstInit loads that one file. Otherwise FirstInit subscribes to the project's
 * chromatogram and method collections and creates one Analytic3Chromatogram per listed file,
 * reporting progress as it goes. Later collection changes go to
 * ProjectChromatogramsCollectionChanged, which adds items, removes items, or refreshes them after
 * a per-name delay. Close disposes the backing project only if it was created, and the external
 * menu pushes peaks and markers from a standard file into the selected chromatograms.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Analytic3Plugin.DataClasses;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Visual;
using Welnovel.Converter.Logger;
using Command = Welnovel.Converter.CommonTypes.Visual.Command;
using Welnovel.Chromatogram.Model;
using Timer = System.Threading.Timer;
using Welnovel.Chromatogram.Manager;
using System.IO.Packaging;

namespace Welnovel.Converter.Analytic3Plugin
{
    /// <summary>
    /// Представляет модель проекта для Analytic 3.
    /// </summary>
    [SuppressMessage("ReSharper", "ConvertToAutoPropertyWhenPossible")]
    internal sealed class Analytic3Project : FolderProjectBase, IUpdatableProject
    {
        #region Атрибуты

        /// <summary>
        /// Created on first use of LazyProject and reset to null by Close, so a later access builds
        /// a fresh project from Path.
        /// </summary>
        private Lazy<Welnovel.Chromatogram.Project.Project> _lazyProject;
        /// <summary>
        /// Pending delay timers keyed by item name. An entry exists while a Replace for that name
        /// waits to be applied, and the timer's own callback removes it. Access is guarded by
        /// locking the dictionary itself, because the callbacks run on thread-pool threads.
        /// </summary>
        private readonly Dictionary<string, Timer> _changeTimers;
        /// <summary>
        /// Rebuilt on every read of ExternalMenu.
        /// </summary>
        private ExternalMenu _externalMenu;
        /// <summary>
        /// Delay in milliseconds before a replaced item is re-read. Further Replace notifications
        /// for the same name inside this window are dropped.
        /// </summary>
        private const int ChangeInterval = 500;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Passes null to the base and stores the path. ProjectId is set to the path only when a
        /// directory or file exists there; otherwise it stays unset.
        /// </summary>
        public Analytic3Project(string path)
            : base(null)
        {
            _changeTimers = new Dictionary<string, Timer>();
            Path = path;
            if (!Directory.Exists(Path) && !File.Exists(Path)) return;
            ProjectId = Path;
        }

        #endregion

        /// <summary>
        /// Создает вспомогательный класс для отслеживания изменений проекта (методов и хроматограмм).
        /// </summary>
        protected override void RunWatcher()
        {
        }

        /// <summary>
        /// Возвращает вспомогательный класс проекта.
        /// </summary>
        private Lazy<Welnovel.Chromatogram.Project.Project> LazyProject
        {
            get
            {
                // Lazy holds off ProjectManager.CreateProject until Value is first read, so
                // building the wrapper does not open the project.
                return _lazyProject ?? (_lazyProject = new Lazy<Welnovel.Chromatogram.Project.Project>(()=>ProjectManager.CreateProject(Path)));
            }
        }

        /// <summary>
        /// Выполняет расширенное закрытие элемента, позволяющее сохранить нeобходимые данные.
        /// </summary>
        public override void Close()
        {
            base.Close();
            // Skips disposal when the project was never materialized, so closing an unloaded
            // project does not create one just to dispose it.
            if (_lazyProject == null || !_lazyProject.IsValueCreated) return;
            LazyProject.Value.Dispose();
            // Clearing the field lets LazyProject build a new instance on its next access.
            _lazyProject = null;
        }

        /// <summary>
        /// Обрабатывает изменение коллекций хроматограмм и методов проекта.
        /// </summary>
        private void ProjectChromatogramsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                Func<string, string> chromPathGetter;
                // One handler serves both the chromatogram and the method collections. The sender
                // decides whether short names are resolved to chromatogram file paths or to method
                // file paths.
                if (sender.Equals(LazyProject.Value.Chromatograms))
                    chromPathGetter = s => LazyProject.Value.GetFullChromatogramName(s);
                else
                    chromPathGetter = s => LazyProject.Value.GetFullMethodName(s);

                switch (e.Action)
                {
                    // Added and removed names arrive as short names and are turned into full paths
                    // before they reach the base add and remove.
                    case NotifyCollectionChangedAction.Add:
                        foreach (var name in e.NewItems.OfType<string>())
                            AddChromatogram(chromPathGetter(name));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var name in e.OldItems.OfType<string>())
                            RemoveChromatogram(chromPathGetter(name));
                        break;
                    // Replace is debounced per name. The first notification starts a one-shot
                    // timer, and any further Replace for that name while the timer is pending is
                    // skipped by continue. The callback re-reads the item through
                    // ChangeChromatogram and then removes its entry, so the next change starts a
                    // new timer. Example: three Replace events for "a" within 500 ms cause one
                    // ChangeChromatogram call, about 500 ms after the first event.
                    case NotifyCollectionChangedAction.Replace:
                        foreach (var name in e.NewItems.OfType<string>())
                        {
                            Timer timer;
                            lock (_changeTimers)
                            {
                                if (_changeTimers.TryGetValue(name, out timer)) continue;
                                var item = name;
                                _changeTimers[name] = timer = new Timer(state =>
                                {
                                    ChangeChromatogram(chromPathGetter(item));
                                    lock (_changeTimers) _changeTimers.Remove(item);
                                });
                            }
                            // Started outside the lock. A due time of ChangeInterval with period 0
                            // fires the callback once.
                            timer.Change(ChangeInterval, 0);
                        }
                        break;
                    // Move only reorders items and Reset carries no item list, so neither changes
                    // the loaded chromatograms here.
                    case NotifyCollectionChangedAction.Move:
                    case NotifyCollectionChangedAction.Reset:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                // Errors from any branch are logged rather than passed back to whatever raised the
                // collection event.
                EventsLogger.Error(this, ex, "{86A91592-1F2E-41DA-ABF5-C3330E6823CB}");
            }
        }

        /// <summary>
        /// Проверяет, является ли указанное расширение расширением одного из поддерживаемых типов файлов.
        /// </summary>
        /// <param name="ext">Расширение проверяемого файла.</param>
        /// <returns>True - расширение относится к проекту, иначе - false.</returns>
        public override bool IsRegisteredExtension(string ext)
        {
            // The comparison ignores case under the current culture, so ".CHRX" and ".Mthx" both
            // count.
            return string.Equals(ext, ".chrx", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(ext, ".mthx", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Создает экземпляр хроматограммы по заданному пути расположения файла.
        /// </summary>
        /// <param name="path">Путь расположения файла.</param>
        /// <returns>Экземпляр хроматограммы.</returns>
        private Analytic3Chromatogram CreateChromatogram(string path)
        {
            // Builds a chromatogram for a full file path. It is marked as a method when the
            // extension is .mthx in any case, gets a fresh braced GUID id and the project path,
            // starts its delayed native load, and is added to Chromatograms. Example: "run1.MTHX"
            // gives IsMethod true.
            var ext = System.IO.Path.GetExtension(path);
            var chromatogram = new Analytic3Chromatogram
            {
                Path = path,
                IsMethod = ext != null && ext.ToLower() == ".mthx",
                Id = Guid.NewGuid().ToString("B"),
                ProjectPath = Path
            };
            chromatogram.FromNativeWithDelay(path);
            Chromatograms.Add(chromatogram);
            return chromatogram;
        }

        #region Игнорируемые члены

        /// <summary>
        /// Получает путь расположения хроматограмм.
        /// </summary>
        public override string ChromatogramsPath
        {
            // Reading this property materializes the backing project through LazyProject.
            get { return LazyProject != null ? LazyProject.Value.PathChromatograms : null; }
        }

        /// <summary>
        /// Получает путь расположения методов.
        /// </summary>
        public override string MethodsPath
        {
            get { return LazyProject != null ? LazyProject.Value.PathMethods : null; }
        }

        /// <summary>
        /// Создает новый экземпляр хроматограммы по заданному пути расположения файла.
        /// </summary>
        /// <param name="path">Путь расположения хроматограммы.</param>
        /// <returns>Экземпляр хроматограммы.</returns>
        public override ChromatogramBase CreateNewChromatogram(string path)
        {
            // Unlike CreateChromatogram, the result gets no ProjectPath and is not added to
            // Chromatograms, so the caller keeps it.
            var ext = System.IO.Path.GetExtension(path);
            var result = new Analytic3Chromatogram
            {
                Path = path,
                IsMethod = ext != null && ext.ToLower() == ".mthx",
                Id = Guid.NewGuid().ToString("B")
            };
            result.FromNativeWithDelay(path);
            return result;
        }

        /// <summary>
        /// Получает Id плагина.
        /// </summary>
        public override int ProjectTypeId
        {
            get { return 3; }
        }

        /// <summary>
        /// Получает и задает Id проекта.
        /// </summary>
        public override string ProjectId { get; set; }

        #endregion

        /// <summary>
        /// Выполняет первоначальное заполнение проекта.
        /// </summary>
        protected override void FirstInit(object sender, ref bool isCancelled)
        {
            // A path that names a file is loaded as the only chromatogram and selected. Otherwise
            // the folder project is opened and every chromatogram and method it lists is loaded.
            try
            {
                if (File.Exists(Path))
                {
                    CreateChromatogram(Path).IsSelected = true;
                    return;
                }

                // An empty path leaves the project empty without touching LazyProject.
                if (string.IsNullOrEmpty(Path)) return;

                var chroms = LazyProject.Value.Chromatograms as INotifyCollectionChanged;
                var mets = LazyProject.Value.Methods as INotifyCollectionChanged;

                if (chroms != null)
                {
                    // Removing the handler before adding it keeps a repeated FirstInit from
                    // attaching it twice.
                    chroms.CollectionChanged -= ProjectChromatogramsCollectionChanged;
                    chroms.CollectionChanged += ProjectChromatogramsCollectionChanged;
                }

                if (mets != null)
                {
                    mets.CollectionChanged -= ProjectChromatogramsCollectionChanged;
                    mets.CollectionChanged += ProjectChromatogramsCollectionChanged;
                }


                double i = 0;
                // Full paths of chromatograms come first, then methods, so the progress figure
                // covers both lists together.
                var names = LazyProject.Value.Chromatograms.Select(chm => LazyProject.Value.GetFullChromatogramName(chm))
                    .Concat(LazyProject.Value.Methods.Select(met => LazyProject.Value.GetFullMethodName(met)))
                    .ToList();
                
                // When ChromatogramPath is set, only entries equal to it are kept and loaded.
                if (!string.IsNullOrEmpty(ChromatogramPath))
                    names = names.Where(ch => ch == ChromatogramPath).ToList();
                
                var count = names.Count;
                foreach (var chm in names)
                {
                    // Cancellation is checked before each item; chromatograms created before the
                    // check stay in the project.
                    if (isCancelled) return;
                    CreateChromatogram(chm);
                    // Progress is computed before incrementing, so it runs from 0 up to
                    // (count-1)/count*100. Example: 4 names report 0, 25, 50 and 75.
                    if (count > 0) LoadPercents = i / count * 100;
                    i++;
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{611B9F36-D9FB-400A-9D1D-440712B64DE1}");
            }
        }

        /// <summary>
        /// Applies action to source only when source implements INotifyCollectionChanged, and
        /// returns whether it did. Callers can pass either an attach or a detach as the action.
        /// </summary>
        private bool WatcherSubscription(object source, NotifyCollectionChangedEventHandler handler, Action<INotifyCollectionChanged, NotifyCollectionChangedEventHandler> action)
        {
            var collection = source as INotifyCollectionChanged;
            if (collection == null) return false;
            action(collection, handler);
            return true;
        }

        /// <summary>
        /// Выполняет удаление хроматограммы по заданному пути расположения файла.
        /// </summary>
        /// <param name="path">Путь расположения файла.</param>
        protected override void DeleteChromatogram(string path)
        {
            // Targets every file in the same folder whose name without extension equals that of
            // path, ignoring case; for example run1.chrx goes together with run1.bak. The Where
            // drops names that fit the "name.*" pattern but have a longer stem, such as
            // run1.old.chrx.
            var prefix = System.IO.Path.GetFileNameWithoutExtension(path) + ".*";
            var paths = Directory.GetFiles(System.IO.Path.GetDirectoryName(path) ?? "", prefix)
                .Where(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), System.IO.Path.GetFileNameWithoutExtension(path), StringComparison.OrdinalIgnoreCase))
                .ToArray();
            // The first pass opens each file for exclusive write. If any file cannot be opened, an
            // error is logged and none of the files is deleted.
            foreach (var p in paths)
            {
                Stream s = null;
                try
                {
                    s = new FileStream(p, FileMode.Open, FileAccess.Write, FileShare.None);
                }
                catch (Exception ex)
                {
                    if (s != null) s.Close();
                    EventsLogger.Error("Попытка удалить открытую хроматограмму", ex, "{FF3A5261-0E84-4DBC-B389-A38E766E93FE}");
                    return;
                }
                s.Close();
            }

            // The second pass deletes each file. A failure is logged and the remaining files are
            // still attempted.
            foreach (var p in paths)
            {
                try { if (File.Exists(p)) File.Delete(p); }
                catch (Exception ex) { EventsLogger.Error("Ошибка удаления файла", ex, "{3AC7886C-B9A1-4FC5-B15C-0C8FA98243FC}"); }
            }
        }

        /// <summary>
        /// Выполняет переинициализацию хроматограмм проекта, сбросив предварительно кэширование.
        /// </summary>
        public override void ResetChromatograms()
        {
            // Detaches the collection handler from the backing project when that project raises
            // collection changes, then lets the base reset.
            if (LazyProject != null)
            {
                WatcherSubscription(LazyProject.Value, ProjectChromatogramsCollectionChanged,
                    (changed, handler) => changed.CollectionChanged -= handler);
            }
            base.ResetChromatograms();
        }

        protected override string GetProjectId()
        {
            return "Analytic30";
        }

        public override ChromatogramBase GetNewChromatogram()
        {
            return new Analytic3Chromatogram();
        }

        /// <summary>
        /// The name returned by NewMethod or NewChromatogram is used only for its extension. The
        /// result is the project path joined by plain concatenation with chromatogramName and that
        /// extension. Example: "C:\p\" with "run5" and a new item "x.chrx" gives "C:\p\run5.chrx".
        /// </summary>
        public override string CreateChromatogram(string chromatogramName, bool isMethod)
        {
            var chr = isMethod ? LazyProject.Value.NewMethod("method") : LazyProject.Value.NewChromatogram();

            var extension = System.IO.Path.GetExtension(chr);
            return LazyProject.Value.Path + chromatogramName + extension;
        }

        public override ExternalMenu ExternalMenu
        {
            get
            {
                // Offers one menu item per file in the project's Standard subfolder, each bound to
                // ChangeComponentTableExecute with that file's full path. Without that folder
                // there is no menu, and a new menu is built on every read.
                var directory = System.IO.Path.Combine(Path, "Standard");
                if (!Directory.Exists(directory)) return null;

                _externalMenu = new ExternalMenu("Заменить таблицу компонентов");
                var di = new DirectoryInfo(directory);
                foreach (var file in di.GetFiles())
                    _externalMenu.Add(new ExternalMenuItem { Command = new Command(ChangeComponentTableExecute, file.Name, file.FullName), CommandParameter = file.FullName });
                return _externalMenu;
            }
        }

        /// <summary>
        /// Returns the names of the integrable channels in the package file at the given path,
        /// loading the main chromatogram, channel properties and samples. An unreadable package
        /// gives an empty list.
        /// </summary>
        public override IEnumerable<string> GetChannelsNames(string chrmatogram)
        {
            var results=new List<string>();
            var package = ChromatogramPackageSerializer.Deserialize(chrmatogram, ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties | ChromatogramPackageDepth.Samples);
            if (package == null) return results;
            results.AddRange(package.Chromatogram.Channels.Where(ch =>ch.IsIntegrable).Select(ch => ch.Name));
            return results;
        }

        /// <summary>
        /// For each selected chromatogram, assigns the Peaks and Markers of every channel in the
        /// chosen standard file to the channel with the same name, then writes the chromatogram
        /// back as XML with normal compression. Channels without a namesake are left unchanged, and
        /// chromatograms that fail to load are skipped.
        /// </summary>
        private void ChangeComponentTableExecute(object obj)
        {
            var fileName = (string) obj;
            if (!File.Exists(fileName)) return;
            var selectedChromatograms=Chromatograms.Where(chromatogram=>chromatogram.IsSelected);
            const ChromatogramPackageDepth depth = ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties | ChromatogramPackageDepth.Samples |
                ChromatogramPackageDepth.Peaks | ChromatogramPackageDepth.Markers;
            var sourcePackage = ChromatogramPackageSerializer.Deserialize(fileName, depth);
            if (sourcePackage == null) return;
            var sourceFull = sourcePackage.Chromatogram;
            foreach (var selectedChromatogram in selectedChromatograms)
            {
                var chrFull = ChromatogramPackageSerializer.Deserialize(selectedChromatogram.Path, depth);
                if (chrFull == null) continue;
                foreach (var sourceChannel in sourceFull.Channels)
                {
                    var targetChannel = chrFull.Chromatogram.Channels.Where(chromatogram => chromatogram.Name == sourceChannel.Name).FirstOrDefault();
                    if (targetChannel != null)
                    {
                        targetChannel.Peaks = sourceChannel.Peaks;
                        targetChannel.Markers = sourceChannel.Markers;
                    }
                }
                // Serialize runs inside the scope returned by SecureUser.TryImpersonate, which is
                // disposed once the write returns.
                using (SecureUser.TryImpersonate())
                    ChromatogramPackageSerializer.Serialize(chrFull, selectedChromatogram.Path, DataFormat.Xml, depth, CompressionOption.Normal );
                
            }
        }


        /// <summary>
        /// The explicit interface members cast the source to a path string; a source that is not a
        /// string becomes null.
        /// </summary>
        void IUpdatableProject.AddChromatogram(object source)
        {
            AddChromatogram(source as string);
        }

        void IUpdatableProject.RemoveChromatogram(object source)
        {
            RemoveChromatogram(source as string);
        }
    }
}
