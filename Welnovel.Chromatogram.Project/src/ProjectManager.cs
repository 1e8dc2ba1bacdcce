/*
 * Manages a tree of project folders under Analytic3DataPath.Projects. Static helpers turn short
 * names, file paths and folder paths into project paths, create, move and register projects, and
 * find or create a project's hidden subfolders. The first read of Projects builds a ProjectNode
 * tree by recursively listing non-system subdirectories, then starts one FileSystemWatcher on the
 * root. Watcher events arrive on a worker thread. The root node finds the affected node by path,
 * ignoring case, and adds or removes children through the stored GUI dispatcher. External projects
 * live outside the root and are kept one path per line in .config\Projects.txt.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Project.Helpers;

namespace Welnovel.Chromatogram.Project
{
    public static class ProjectManager
    {
        /// <summary>
        /// Static initializers run on first use of the class, so this captures the dispatcher of
        /// whichever thread first touches ProjectManager. UpdateDispatcher and DeleteDispatcher
        /// replace it.
        /// </summary>
        static Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Root of the project tree. It is built on the first read of Projects and then reused, and
        /// no member of this class sets it back to null.
        /// </summary>
        static ProjectNode _projects;
        public const string ConfigDirectory = ".config";
        public const string PreviewDirectory = ".preview";
        public const string StandartDirectory = ".standarts";
        public const string ChromatogramsDirectory = ".chromatograms";
        public const string MethodsDirectory = ".methods";
        public const string AuditDirectory = ".audit";
        public const string CDFDirectory = ".cdf";

        /// <summary>
        /// CopyProjectSettings copies these file names from one project's .config folder to
        /// another's. The array is public and mutable, so callers can change the list.
        /// </summary>
        public static string[] ProjectSettingsFiles = new[] { "PluginSettings.xml", "settings.ini", "settings.xml" };

        /// <summary>
        /// Возвращает корректное имя файла.
        /// </summary>
        public static string GetValidFileName(string fileName)
        {
            // Null and empty input are returned unchanged, so a null never reaches Replace.
            if (String.IsNullOrEmpty(fileName))
                return fileName;

            // Each invalid file-name character, which on Windows includes '\', '/' and ':', is
            // replaced by '_', one pass per character. For example "a/b:c" becomes "a_b_c".
            return Path.GetInvalidFileNameChars()
                .Aggregate(fileName, (current, c) => current.Replace(c, '_'));
        }

        /// <summary>
        /// Возвращает корректное имя пути.
        /// </summary>
        public static string GetValidPathName(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;

            // This works like GetValidFileName, but with the smaller invalid-path set. Separators
            // are kept, and only characters such as '|' and control characters become '_'.
            return Path.GetInvalidPathChars()
                .Aggregate(path, (current, c) => current.Replace(c, '_'));
        }

        static string GetSubName(string fileName, int rootNameLength)
        {
            // Cuts off the root and the one separator after it. With root "C:\P" (length 4),
            // "C:\P\A\B" gives "A\B". The name must be longer than the root, or Substring throws.
            return fileName.Substring(rootNameLength + 1);
        }

        /// <summary>
        /// Возвращает имя проекта с относительным (коротким) именем проекта
        /// </summary>
        public static string GetShortProjectName(string fullProjectName)
        {
            // Only paths inside ProjectsPath are shortened; other names come back as given.
            // GetProjectPath first reduces a file path, or a trailing .chromatograms or .methods
            // folder, to the project folder.
            return IsTrueProject(fullProjectName) ? GetSubName(GetProjectPath(fullProjectName), ProjectsPath.Length) : fullProjectName;
        }
        
        /// <summary>
        /// Возвращает имя проекта без полного пути
        /// </summary>
        public static string GetProjectName(string fullProjectName)
        {
            // Returns the last folder name of the normalized path, so "R\A\B\.methods" gives "B".
            return Path.GetFileName(GetProjectPath(fullProjectName));
        }
        
        /// <summary>
        /// Возвращает полный путь проекта с учетом подпроекта
        /// </summary>
        public static string GetFullProjectName(string projectName)
        {
            // Rooted names are normalized by GetProjectPath. Relative ones such as "A\B" are
            // placed under ProjectsPath without any existence check.
            return Path.IsPathRooted(projectName) ? GetProjectPath(projectName) : Path.Combine(ProjectsPath, projectName);
        }

        /// <summary>
        /// Возвращает Dispatcher используемый менеджером проектов.
        /// </summary>
        public static Dispatcher Dispatcher
        {
            get { return _dispatcher; }
        }

        /// <summary>
        /// Обновить {@see Dispatcher}
        /// </summary>
        public static void UpdateDispatcher()
        {
            // Rebinds to the calling thread's dispatcher. Dispatcher.CurrentDispatcher creates one
            // for that thread if it has none.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Очищает диспетчер
        /// </summary>
        public static void DeleteDispatcher()
        {
            // After this, the Dispatcher property returns null until UpdateDispatcher is called.
            _dispatcher = null;
        }
        
        /// <summary>
        /// Возвращает все проекты в директории проектов, включая подпроекты
        /// </summary>
        public static IEnumerable<string> GetAllProjects()
        {
            // The root itself is left out of the results. Only the folders below it are returned.
            return GetAllProjects(ProjectsPath, true);
        }

        static IEnumerable<string> GetAllProjects(string path, bool root)
        {
            // Each non-root folder is yielded before its children, which gives a depth-first
            // pre-order. The folder is yielded before the check that it still exists.
            if (!root)
            {
                yield return path;
            }

            if (!Directory.Exists(path)) yield break;

            // A system or hidden folder is skipped together with its whole subtree.
            foreach (var dir in Directory.EnumerateDirectories(path))
            {
                if (IsSystemFolder(dir)) continue;

                foreach (var subDir in GetAllProjects(dir, false))
                {
                    yield return subDir;
                }
            }
        }

        /// <summary>
        /// Определяет системная ли папка или файл
        /// </summary>
        public static bool IsSystemFolder(string dir)
        {
            // Any failure, for example when the attributes cannot be read, counts as "not a system
            // folder", so such folders stay listed.
            try
            {
                // The match is case-insensitive and needs a preceding separator, so "x.methods" is
                // not matched but "x\.METHODS" is.
                string lower = dir.ToLower();
                if (lower.EndsWith(Path.DirectorySeparatorChar + ChromatogramsDirectory)) return true;
                if (lower.EndsWith(Path.DirectorySeparatorChar + MethodsDirectory)) return true;
                if (lower.EndsWith(Path.DirectorySeparatorChar + CDFDirectory)) return true;
                if (lower.EndsWith(Path.DirectorySeparatorChar + ConfigDirectory)) return true;
                if (lower.EndsWith(Path.DirectorySeparatorChar + StandartDirectory)) return true;
                if (lower.EndsWith(Path.DirectorySeparatorChar + AuditDirectory)) return true;

                // Hidden folders of any name count as system folders. .preview has no suffix check
                // above, so it is excluded only when its folder is hidden.
                var di = new DirectoryInfo(dir);
                if (di.Attributes.HasFlag(FileAttributes.Hidden))
                    return true;

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Возвращает корень проектов
        /// </summary>
        public static ProjectNode Projects
        {
            get
            {
                // The first read builds the whole tree synchronously, walking every project
                // folder, and starts the watcher. Later reads return the cached root.
                if (_projects == null)
                {
                    if (!Directory.Exists(Analytic3DataPath.Projects))
                    {
                        // The root must exist before the tree is built and the watcher starts,
                        // because a FileSystemWatcher on a missing folder throws. Projects below
                        // inherit its access rules.
                        Directory.CreateDirectory(Analytic3DataPath.Projects, Security.ProjectSecurity);
                    }
                    _projects = GetAllProjectTree();
                    // StartWatch records Application.Current's dispatcher, or the calling thread's
                    // dispatcher if that fails, for the watcher handlers to use.
                    _projects.StartWatch();
                }
                return _projects;
            }
        }

        static ProjectNode GetAllProjectTree()
        {
            // The root node has no parent, and its constructor recursively builds every child node
            // below it.
            return new ProjectNode(Analytic3DataPath.Projects, null);
        }

        /// <summary>
        /// Возвращает Handle по окну
        /// </summary>
        public static IntPtr GetHandle(System.Windows.Window window)
        {
            // A null window yields IntPtr.Zero. WindowInteropHelper.Handle is also zero until the
            // window's native window has been created.
            return window != null ? new System.Windows.Interop.WindowInteropHelper(window).Handle : IntPtr.Zero;
        }
        /// <summary>
        /// Создает окно выбора проекта
        /// </summary>
        /// <returns>projectName or empty if Cancel</returns>
        public static string ShowSelectProjectDialog(object owner = null, string initProject = null)
        {
            // ShowDialog blocks until the window closes. Only a true result returns the selection;
            // cancelling or closing returns String.Empty.
            var window = new ProjectViewer.ProjectViewerWindow();
            window.Owner = owner as System.Windows.Window;
            window.SelectProject(initProject);
            var result = String.Empty;
            if (window.ShowDialog() == true) result = window.SelectedProject;
            return result;
        }

        /// <summary>
        /// Возвращает путь к проектам
        /// </summary>
        public static string ProjectsPath { get { return Analytic3DataPath.Projects; } }

        // список внешних проектов
        /// <summary>
        /// Список внешних проектов
        /// </summary>
        private static string ExternalProjectsFile { get { return Path.Combine(ProjectsPath, ConfigDirectory, "Projects.txt"); } }

        /// <summary>
        /// Получает внешние проекты
        /// </summary>
        public static IEnumerable<Project> ExternalProjects
        {
            get
            {
                // Blank lines are dropped and exact duplicates are collapsed. The match is
                // case-sensitive, so "C:\A" and "c:\a" both remain. Each remaining line becomes a
                // Project, and the list is sorted by project Name. A missing file gives an empty
                // sequence.
                return File.Exists(ExternalProjectsFile) ? 
                    File.ReadLines(ExternalProjectsFile).Where(s=>!string.IsNullOrWhiteSpace(s)).Distinct().Select(path=>new {path, project= new Project(path, true) })
                    .OrderBy(a=>a.project.Name).Select(a=>a.project) : Enumerable.Empty<Project>();
            }
        }

        /// <summary>
        /// Регистрация (добавление) внешнего проекта
        /// </summary>
        public static Project RegisterExternalProject(string path)
        { 
            // The .config folder is created first so that AppendText can create Projects.txt. The
            // path is appended with no duplicate check; ExternalProjects collapses exact repeats
            // when it reads the file.
            FileSystem.CreateHiddenDirectory(Path.Combine(ProjectsPath, ConfigDirectory));
            using (StreamWriter w = File.AppendText(ExternalProjectsFile))
            {
                w.WriteLine(path);
            }
            return new Project(path, true);
        }

        /// <summary>
        /// Отмена регистрации (удаление) внешнего проекта
        /// </summary>
        public static void UnregisterExternalProject(Project project)
        {
            // The file is rewritten from the Path of each Project read through ExternalProjects.
            // As a result, it comes back without blank lines, de-duplicated and ordered by project
            // name. Every entry whose path matches project.Path, ignoring case, is dropped. An
            // empty list returns early and leaves the file untouched.
            var externalProjectsPath = ExternalProjects.Select(p => p.Path).ToArray();
            if (!externalProjectsPath.Any()) return;
            File.WriteAllLines(ExternalProjectsFile, externalProjectsPath.Where(p => !String.Equals(p, project.Path, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Создает новый проект
        /// </summary>
        public static Project CreateProject(string path)
        {
            // Path adjustment and folder creation both run inside the SecureUser.TryImpersonate
            // scope. An existing folder is reused, so creating the same project twice returns a
            // Project for it without error.
            using (SecureUser.TryImpersonate())
            {
                path = AdjustToProjectsPath(path);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return new Project(path, true);
            }
        }

        /// <summary>
        /// Переставить проект
        /// </summary>
        public static Project RenameProject(Project project, string path)
        {
            // The target path is adjusted outside the impersonation scope; only the move runs
            // inside it. Directory.Move throws if the target exists or is on another volume, and
            // nothing is caught here.
            path = AdjustToProjectsPath(path);
            using (SecureUser.TryImpersonate())
            {
                Directory.Move(project.Path, path);
            }
            return new Project(path, true);
        }

        /// <summary>
        /// Проверяет является ли путь - путем к проекту
        /// </summary>
        public static bool IsTrueProject(string path)
        {
            // Returns true only for a path that is strictly longer than the root, starts with the
            // root (ignoring case) and has no trailing backslash. For root "C:\P", "C:\P\A"
            // passes, while "C:\P" and "C:\P\" fail.
            return !string.IsNullOrEmpty(path) && path.Length > Analytic3DataPath.Projects.Length
                && path.StartsWith(Analytic3DataPath.Projects, true, System.Globalization.CultureInfo.InvariantCulture) && !path.EndsWith("\\");
        }

        /// <summary>
        /// Корректирует путь: убирает окончание на ".methods" or ".chromatograms"
        /// а если это просто имя проекта, то конструирует путь как $(RootProject)\имя проекта
        /// </summary>
        public static string AdjustToProjectsPath(string path)
        {
            // A relative result such as "A\B" has no path root, so it is joined to ProjectsPath.
            // Rooted results are returned as GetProjectPath produced them. A null result from
            // empty input also reaches Path.Combine, because Path.GetPathRoot(null) is null, and
            // Path.Combine throws on null.
            var result = GetProjectPath(path);
            return string.IsNullOrEmpty(Path.GetPathRoot(result)) ? Path.Combine(ProjectsPath, result) : result;
        }

        /// <summary>
        /// Возвращает путь проекта
        /// </summary>
        public static string GetProjectPath(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // A name with an extension that is not an existing folder is treated as a file, and
            // its folder is used instead: "R\P\.chromatograms\x.cdf" gives "R\P\.chromatograms".
            // Path.HasExtension also treats ".methods" as an extension, so a missing
            // "R\P\.methods" is cut to "R\P" here.
            string dirName = Path.HasExtension(name) && !Directory.Exists(name) ? Path.GetDirectoryName(name) : name;
            if (string.IsNullOrEmpty(dirName)) return null;
            // Paths outside ProjectsPath, such as external projects or relative names, skip the
            // suffix stripping and are returned as they are.
            if (!dirName.StartsWith(ProjectsPath, StringComparison.InvariantCultureIgnoreCase)) return dirName;
            // внутри проекта
            string lower = dirName.ToLower();
            // Drops "\.chromatograms" together with its separator: "R\P\.chromatograms" gives
            // "R\P".
            if (lower.EndsWith(Path.DirectorySeparatorChar + ChromatogramsDirectory))
                return dirName.Substring(0, dirName.Length - ChromatogramsDirectory.Length - 1);
            // Only a trailing .chromatograms or .methods folder is removed. A path ending in
            // .config or another system folder is returned unchanged.
            if (lower.EndsWith(Path.DirectorySeparatorChar + MethodsDirectory))
                return dirName.Substring(0, dirName.Length - MethodsDirectory.Length - 1);
            // проект или подпроект
            return dirName;
        }


        /// <summary>
        /// Создает новый проект или подпроект
        /// </summary>
        public static ProjectNode CreateNewProject(ProjectNode node=null, string newName=null)
        {
            using (SecureUser.TryImpersonate())
            {
                // With no node given, the new project goes directly under the root, which Projects
                // builds on first use.
                if (node == null)
                {
                    node = Projects;
                }
                var nodeFullPath = node.FullPath;
                // Without a name, a unique path is generated from the resource base name plus a
                // counter. A given name is combined as is, without the checks done by
                // IsNewProjectNameValid.
                string fullNewProject = String.IsNullOrEmpty(newName) ? ProjectManager.GetNewProjectFullPath(nodeFullPath) : Path.Combine(node.FullPath, newName);
                var chromatogramPath = Path.Combine(fullNewProject, ProjectManager.ChromatogramsDirectory);
                var methodsPath = Path.Combine(fullNewProject, ProjectManager.MethodsDirectory);
                // The node is added before its folder exists, so its constructor finds no folder:
                // the child list is empty and LastAccessTime is the default. AddSubNode returns
                // null if a child with the same path (ignoring case) is already listed, but the
                // folders are still created. When the watcher later reports the folder,
                // AddSubNode's duplicate check adds nothing.
                var addSubNode = node.AddSubNode(fullNewProject);
                // CreateDirectory creates missing parents and does nothing for a folder that
                // already exists, so these three calls succeed whether or not the folders exist.
                Directory.CreateDirectory(fullNewProject);
                Directory.CreateDirectory(chromatogramPath);
                Directory.CreateDirectory(methodsPath);
                return addSubNode;
            }
        }
        /// <summary>
        /// Возвращает полный путь к подпапке, создает ее если она еще не существует
        /// </summary>
        static string GetAnalyticSubFolder(string projectName, string subfolderPath)
        {
            using (SecureUser.TryImpersonate())
            {
                // Relative names are placed under ProjectsPath and rooted ones are normalized
                // before the subfolder is appended. A folder that already exists is returned as
                // is, with its attributes unchanged.
                var path = Path.Combine(GetFullProjectName(projectName), subfolderPath);
                if (!Directory.Exists(path))
                {
                    FileSystem.CreateHiddenDirectory(path);
                }
                return path;
            }
        }        
        /// <summary>
        /// Возвращает путь к папке, где хранятся файлы настроек проекта.
        /// </summary>
        /// <param name="projectName"></param>
        /// <returns></returns>
        public static string GetConfigDirectory(string projectName)
        {
            return GetAnalyticSubFolder(projectName, ProjectManager.ConfigDirectory);
        }
        /// <summary>
        /// Возвращает путь к папке, где хранятся превью хроматограмм.
        /// </summary>
        /// <param name="projectName"></param>
        /// <returns></returns>
        public static string GetPreviewDirectory(string projectName)
        {
            return GetAnalyticSubFolder(projectName, ProjectManager.PreviewDirectory);
        }
        /// <summary>
        /// Возвращает путь к превьюшке для хроматограммы
        /// </summary>
        /// <param name="chromatogramPath">Хроматограмма</param>
        /// <returns></returns>
        public static string GetPreviewFileName(string chromatogramPath)
        {
            if (!IsTrueProject(chromatogramPath)) return null;
            // Passing the chromatogram path as the project name works because GetProjectPath
            // reduces "R\P\.chromatograms\a.cdf" to "R\P". The preview is therefore
            // "R\P\.preview\a.png". This call creates the .preview folder if it is missing.
            return Path.Combine(GetPreviewDirectory(chromatogramPath), Path.ChangeExtension(Path.GetFileName(chromatogramPath), ".png"));
        }

        /// <summary>
        /// Копирует файлы настроек из одного проекта в другой
        /// </summary>
        /// <param name="sourceProject"></param>
        /// <param name="destProject"></param>
        public static void CopyProjectSettings(string sourceProject, string destProject)
        {
            // Both .config folders are created if missing, even when the source has no settings
            // files. Files absent in the source are skipped, and existing destination files are
            // overwritten.
            var sourceSettingsDir = GetConfigDirectory(sourceProject);
            var destSettingsDir = GetConfigDirectory(destProject);
            using (SecureUser.TryImpersonate())
            {
                foreach (string setting in ProjectSettingsFiles)
                {
                    string path1 = Path.Combine(sourceSettingsDir, setting);
                    string path2 = Path.Combine(destSettingsDir, setting);
                    if (File.Exists(path1))
                        File.Copy(path1, path2, true);
                }
            }
        }

        public static string GetNewProjectFullPath(string subProject)
        {
            if (string.IsNullOrEmpty(subProject))
            {
                // An empty argument means the project root. Reading Projects here builds the tree
                // if it has not been built yet.
                subProject = Projects.FullPath;
            }
            string projectDirectory = Path.Combine(subProject, Welnovel.Chromatogram.Project.Properties.Resources.ProjectManager_NewProject);
            //Проверка на существование директории. Чтобы все имели уникальное имя.
            string dirName = projectDirectory;
            int counter = 0;
            // For base path B, the candidates are B, B(1), B(2) and so on. The first one that is
            // not an existing folder is returned, so with B and B(1) present the result is B(2).
            // The folder itself is not created here.
            while (Directory.Exists(dirName))
            {
                if (Directory.Exists(dirName))
                {
                    dirName = string.Format("{0}({1})", projectDirectory, ++counter);
                }
            }
            return dirName;
        }

        /// <summary>
        /// Имя нового проекта (короткое, подпроекты через "\") допустимо, если в нём нет
        /// недопустимых для папки символов и такого проекта ещё нет.
        /// </summary>
        public static bool IsNewProjectNameValid(string fullName)
        {
            // Backslash is allowed, so names such as "A\B" can address subprojects, while '/' and
            // ':' are rejected. The existence check resolves the name under ProjectsPath.
            return !string.IsNullOrEmpty(fullName)
                && fullName.IndexOfAny(InvalidDirectoryChars) < 0
                && !Directory.Exists(GetFullProjectName(fullName));
        }

        static char[] _invalidDirectoryChars;

        public static char[] InvalidDirectoryChars
        {
            // The set is built once, on first use, from the invalid file-name characters minus
            // '\'.
            get { return _invalidDirectoryChars ?? (_invalidDirectoryChars = Path.GetInvalidFileNameChars().Where(a => a != '\\').ToArray()); }
        }
    }

    /// <summary>
    /// Представляет проект и подпроекты
    /// </summary>
    public class ProjectNode : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Полное имя проекта
        /// </summary>
        public string FullPath
        {
            get { return _fullPath; }
            // Name is derived from FullPath, so both notifications are raised. When the watcher
            // reports a rename, this setter runs on the watcher thread, not through the
            // dispatcher.
            private set
            {
                _fullPath = value;
                OnPropertyChanged("FullPath");
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Имя проекта.
        /// Когда пользователь переименовывает проект, директория проекта тоже переименовывается
        /// </summary>
        public string Name
        {
            get
            {
                return ProjectManager.GetProjectName(FullPath);
            }
            set
            {
                // The folder is moved under impersonation, but FullPath is not set here. The node
                // picks up its new path when watcher_Renamed reports the rename. Any failure, such
                // as an existing target or an invalid name, is swallowed, and no notification is
                // raised.
                try
                {
                    using (SecureUser.TryImpersonate())
                    {
                        Directory.Move(FullPath, Path.Combine(Path.GetDirectoryName(FullPath), value));
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }
        }


        /// <summary>
        /// Child nodes. The constructor fills the collection, and AddSubNode and DeleteDir change
        /// it later through the GUI dispatcher. UI controls can bind to it as an
        /// ObservableCollection.
        /// </summary>
        readonly ObservableCollection<ProjectNode> _projectNodes;
        string _fullPath;
        /// <summary>
        /// Set only by StoreDispatcher, which StartWatch calls. The watcher handlers run on the
        /// node that started watching, and Invoke uses that node's value.
        /// </summary>
        Dispatcher _guiDispacher;

        /// <summary>
        /// Saves GUI Thread dispacher
        /// </summary>
        private void StoreDispatcher()
        {
            // Сохраняем текущий диспетчер для работы с контролами в наблюдателе
            try
            {
                // Application.Current is null outside a WPF application, so this line throws. The
                // fallback then uses the calling thread's dispatcher.
                _guiDispacher = System.Windows.Application.Current.Dispatcher;
            }
            catch (Exception)
            {
                _guiDispacher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            }
        }

        DateTime _lastAccessTime;

        /// <summary>
        /// Время последнего доступа к файлу
        /// </summary>
        public DateTime LastAccessTime
        {
            get { return _lastAccessTime; }
            private set
            {
                _lastAccessTime = value;
                OnPropertyChanged("LastAccessTime");
            }
        }

        /// <summary>
        /// One watcher covers this node's whole subtree, for directory-name and attribute changes
        /// only. File creation and deletion inside projects therefore raise no events.
        /// </summary>
        internal void StartWatch()
        {
            // Сохраняем текущий диспетчер для работы с контролами в наблюдателе
            StoreDispatcher();
            // Следим за папкой проекта, потомучто подпроекты могут добавляться и удаляться
            var projectWatcher = new FileSystemWatcher(FullPath)
            {
                IncludeSubdirectories = true,
                NotifyFilter = System.IO.NotifyFilters.DirectoryName | System.IO.NotifyFilters.Attributes
            };
            // add event handlers
            projectWatcher.Created += watcher_changed;
            projectWatcher.Deleted += watcher_changed;
            projectWatcher.Changed += watcher_changed;
            projectWatcher.Renamed += watcher_Renamed;
            //Start monitoring.
            projectWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Обновляет время последнего доступа к данным в проекте на основании
        /// {@see Directory.GetLastWriteTimeUtc} для директорий проекта
        /// </summary>
        private void UpdateLastAccessTime()
        {
            // LastAccessTime is the latest UTC write time among the project folder, its
            // .chromatograms folder and its .methods folder. A missing folder counts as DateTime's
            // minimum value. For example, folder 10:00, .chromatograms 12:00 and .methods 11:00
            // give 12:00.
            var projectLastAccessTime = GetDirTime(FullPath);
            var chromLastAccessTime = GetDirTime(Path.Combine(FullPath,@"" + ProjectManager.ChromatogramsDirectory));
            if (chromLastAccessTime > projectLastAccessTime)
                projectLastAccessTime = chromLastAccessTime;
            var methodsLastAccessTime = GetDirTime(Path.Combine(FullPath,@"" + ProjectManager.MethodsDirectory));
            if (methodsLastAccessTime > projectLastAccessTime)
                projectLastAccessTime = methodsLastAccessTime;
            LastAccessTime = projectLastAccessTime;
        }


        private DateTime GetDirTime(string path)
        {
            try
            {
                // A missing folder returns default(DateTime), so it never wins the comparison. An
                // access failure returns DateTime.Now instead.
                return Directory.Exists(path) ? new DirectoryInfo(path).LastWriteTimeUtc : new DateTime();
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }

        private ObservableCollection<ProjectNode> GetAllProjects()
        {
            if (!Directory.Exists(FullPath))
            {
                return new ObservableCollection<ProjectNode>();
            }

            // An enumeration failure, such as denied access, also gives an empty list rather than
            // an exception.
            try
            {
                // Each folder is checked with Directory.Exists again because it may vanish during
                // enumeration. System and hidden folders are left out. Children are constructed,
                // each building its own subtree, in the order EnumerateDirectories returns them.
                return new ObservableCollection<ProjectNode>((from dir in Directory.EnumerateDirectories(FullPath)
                                                              where Directory.Exists(dir)
                                                              where !ProjectManager.IsSystemFolder(dir)
                                                              select new ProjectNode(dir, this)));
            }
            catch (Exception)
            {
                return new ObservableCollection<ProjectNode>();
            }
        }

        /// <param name="path">Полный путь к проекту</param>
        /// <param name="parent">Родительский проект или null</param>
        public ProjectNode(string path, ProjectNode parent)
        {
            // FullPath must be set first, because both following steps read it. Building the
            // children makes construction recursive over the whole subtree.
            FullPath = path;
            Parent = parent;
            UpdateLastAccessTime();
            _projectNodes = GetAllProjects();
        }

        internal ProjectNode AddSubNode(string fullPath)
        {
            // A duplicate is detected ignoring case and reported by returning null instead of
            // throwing.
            if (NextNodes.Any(a => a.FullPath.ToLower(System.Globalization.CultureInfo.InvariantCulture) == fullPath.ToLower(System.Globalization.CultureInfo.InvariantCulture)))
                return null; // не удалось добавить

            var node = new ProjectNode(fullPath, this);
            int i = 0;
            bool found = false;
            // The new node is inserted before the first child whose path sorts after it, ignoring
            // case, or appended if there is none. With children A and C, adding B puts it at index
            // 1. The list stays sorted only if it was sorted before.
            foreach (var next in NextNodes) // упорядоченная вставка
            {
                if (string.Compare(next.FullPath, node.FullPath, true, CultureInfo.InvariantCulture) > 0)
                {
                    found = true;
                    break;
                }
                i++;
            }

            if (found)
                NextNodes.Insert(i, node);
            else
                NextNodes.Add(node);
            return node;
        }

        internal ProjectNode FindNode(string fullName)
        {
            // Searches depth-first and returns the first match in child order, or null. Paths must
            // match exactly apart from case, so a trailing separator prevents a match.
            if (FullPath.ToLower() == fullName.ToLower()) return this;
            return
               (from projectNode in NextNodes
                select projectNode.FindNode(fullName))
                   .FirstOrDefault(result => result != null);
        }

        private void Invoke(Action action)
        {
            // Dispatcher.Invoke runs the action synchronously on the GUI thread and blocks the
            // watcher thread until it finishes. Exceptions thrown by the action surface here.
            _guiDispacher.Invoke(action);
        }

        #region Наблюдатели

        private bool IsProjectDir(string fullPath)
        {
            if (!Directory.Exists(fullPath)) return false;

            // Only these two suffixes are excluded here; any other existing folder passes.
            string lower = fullPath.ToLower();
            if (lower.EndsWith(Path.DirectorySeparatorChar + ProjectManager.ChromatogramsDirectory)) return false;
            if (lower.EndsWith(Path.DirectorySeparatorChar + ProjectManager.MethodsDirectory)) return false;

            return true;
        }

        private void UpdateProjectTime(string fullName)
        {
            // Maps the event path to its project folder, for example "R\P\.methods\m.x" to "R\P",
            // and refreshes that node's time if the tree contains it. LastAccessTime is set on the
            // watcher thread.
            var parent = ProjectManager.GetFullProjectName(fullName);
            var result = FindNode(parent);
            if (result == null) return;
            result.UpdateLastAccessTime();
        }

        private void watcher_changed(object sender, FileSystemEventArgs e)
        {
            try
            {

                // Existing non-project paths, such as .methods folders or attribute changes on
                // files, only refresh the owning project's time. A deleted path no longer exists
                // and would always fail IsProjectDir, so Deleted events bypass this check and
                // reach the switch.
                if (!IsProjectDir(e.FullPath) && e.ChangeType != WatcherChangeTypes.Deleted)
                {
                    UpdateProjectTime(e.FullPath);
                    return;
                }

                switch (e.ChangeType)
                {
                    case WatcherChangeTypes.Deleted:
                        DeleteDir(e.FullPath);
                        UpdateProjectTime(e.FullPath);
                        break;
                    case WatcherChangeTypes.Created:
                        CreateNewDir(e.FullPath);
                        UpdateProjectTime(e.FullPath);
                        break;
                    case WatcherChangeTypes.Changed:
                        // An attribute change decides visibility. Setting Hidden removes the node,
                        // as a deletion would. Clearing it adds the node back if it is not already
                        // listed.
                        var attr = new DirectoryInfo(e.FullPath).Attributes;
                        //attributes have been modified
                        if (attr.HasFlag(FileAttributes.Hidden))
                            DeleteDir(e.FullPath);
                        else
                            CreateNewDir(e.FullPath);

                        UpdateProjectTime(e.FullPath);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            { }

        }

        void watcher_Renamed(object sender, RenamedEventArgs e)
        {
            try
            {
                // Renames to a .chromatograms or .methods folder, or to a hidden folder, are
                // ignored, and any node for the old path keeps that path.
                if (!IsProjectDir(e.FullPath)) return;
                var attr = new DirectoryInfo(e.FullPath).Attributes;
                if (attr.HasFlag(FileAttributes.Hidden)) return;
                RenameDir(e.OldFullPath, e.FullPath);

            }
            catch (Exception)
            { }
        }


        private void CreateNewDir(string fullPath)
        {
            // The parent folder must already be a node in the tree; new folders under unknown
            // parents are ignored. The add runs on the GUI thread, and AddSubNode's duplicate
            // check drops events for folders that are already listed.
            var name = Path.GetDirectoryName(fullPath);
            var node = FindNode(name);
            if (node != null)
                Invoke(() => node.AddSubNode(fullPath));
        }

        private void RenameDir(string oldPath, string newPath)
        {
            var node = FindNode(oldPath);
            if (node != null)
            {
                // Only FullPath changes. The node keeps its position in the parent's list even if
                // the new name would sort elsewhere.
                node.FullPath = newPath; // after update GUI self
                UpdateChildPaths(node);
            }
        }

        private static void UpdateChildPaths(ProjectNode node)
        {
            foreach (var child in node.NextNodes)
            {
                // Each descendant's path is rebuilt from the renamed parent plus its own folder
                // name, recursively. For example, renaming R\A to R\B turns child R\A\X into
                // R\B\X.
                child.FullPath = Path.Combine(node.FullPath, Path.GetFileName(child.FullPath));
                UpdateChildPaths(child);
            }
        }

        private void DeleteDir(string fullPath)
        {
            var node = FindNode(fullPath);
            if (node != null)
            {
                var parent = node.Parent;
                // The root has no parent and is never removed. Removal runs on the GUI thread and
                // takes the node's whole subtree with it.
                if (parent != null)
                {
                    Invoke(() => parent.NextNodes.Remove(node));

                }
            }
        }
        #endregion

        /// <summary>
        /// Родительский проект
        /// </summary>
        public ProjectNode Parent { get; private set; }

        /// <summary>
        /// Подпроекты
        /// </summary>
        public ObservableCollection<ProjectNode> NextNodes { get { return _projectNodes; } }

        /// <summary>
        /// Возвращает полный путь проекта
        /// </summary>
        public override string ToString()
        {
            return FullPath;
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local, so a subscriber that unsubscribes on another
            // thread between the check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
