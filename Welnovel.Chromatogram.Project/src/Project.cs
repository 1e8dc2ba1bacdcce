using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Manager;


namespace Welnovel.Chromatogram.Project
{
    /// <summary>
    /// Основное хранилище проекта. Если путь к папке проекта не указан, Path равен "*".
    /// </summary>
    public class Project : IDisposable
    {
        #region Константы

        /// <summary>
        /// Расширение хроматограммы.
        /// </summary>
        public const string ChromatogramFileExtension = ".chrx";

        /// <summary>
        /// Расширение файла метода.
        /// </summary>
        public const string MethodFileExtension = ".mthx";

        /// <summary>
        /// Расширение msd - файла.
        /// </summary>
        public const string MSDFileExtension = ".msdx";

        /// <summary>
        /// Расширение файла 3-х мерной хроматограммы.
        /// </summary>
        public const string Channel3DFileExtension = ".mchx";

        #endregion

        #region Поля

        /// <summary>
        /// Путь к папке проекта.
        /// </summary>
        private string _path;

        /// <summary>
        /// True, если кеширование может быть использовано.
        /// </summary>
        private bool IsCacheValid;

        /// <summary>
        /// Коллекция хроматограмм.
        /// </summary>
        private IList<string> _chromatograms;

        /// <summary>
        /// Коллекция файлов масс спектров.
        /// </summary>
        private IList<string> _msdFiles;

        /// <summary>
        /// Директория файлов хроматограмм.
        /// </summary>
        private DirectoryWatcherEx _chromatogramWatcher;

        /// <summary>
        /// Директория файлов методав.
        /// </summary>
        private DirectoryWatcherEx _methodWatcher;

        /// <summary>
        /// Коллекция масс спектров.
        /// </summary>
        private DirectoryWatcherEx _msdFileWatcher;

        /// <summary>
        /// Коллекция файлов методов.
        /// </summary>
        private IList<string> _methods;

        /// <summary>
        /// Хранилище кешированной информации о проекте, используется при инициализации.
        /// </summary>
        private ChromatogramsCache _cache;

        /// <summary>
        /// Расширение для старых файлов полетов.
        /// </summary>
        private const string Old = ".old";

        /// <summary>
        /// Объект уничтожен.
        /// </summary>
        private bool _isDisposed;
        #endregion

        #region Свойства

        /// <summary>
        /// Путь к папке проекта. Если не указан путь к папке проекта поле Pathproject равно "*".
        /// </summary>
        public string Path
        {
            get => _path;
            private set
            {
                _path = value;
                // IsTrueProject must be set before Path, since it decides whether the subfolders
                // are appended; for other projects all three paths equal the given folder.
                PathChromatograms = IsTrueProject ? System.IO.Path.Combine(_path, ".chromatograms") : value;
                PathMethods = IsTrueProject ? System.IO.Path.Combine(_path, ".methods") : value;
            }
        }

        /// <summary>
        /// Путь к папке хроматограмм.
        /// </summary>
        public string PathChromatograms { get; private set; }

        /// <summary>
        /// Путь к папке методов.
        /// </summary>
        public string PathMethods { get; private set; }

        /// <summary>
        /// =true, если используется кешированная информация.
        /// </summary>
        public bool UseCache { get; private set; }

        /// <summary>
        /// Краткое имя проекта.
        /// </summary>
        public string Name => ProjectManager.GetShortProjectName(Path);

        /// <summary>
        /// Перечисление имен файлов хроматограмм.
        /// </summary>
        public IEnumerable<string> EnumerableChromatograms
        {
            get
            {
                if (!Directory.Exists(PathChromatograms)) return Enumerable.Empty<string>();
                return Directory.EnumerateFiles(PathChromatograms, $"*{ChromatogramFileExtension}").Select(System.IO.Path.GetFileName);
            }
        }

        /// <summary>
        /// Перечисление масс спектров.
        /// </summary>
        public IEnumerable<string> EnumerableMSDFiles
        {
            get
            {
                if (!Directory.Exists(PathChromatograms)) return Enumerable.Empty<string>();
                return Directory.EnumerateFiles(PathChromatograms, $"*{MSDFileExtension}").Select(System.IO.Path.GetFileName);
            }
        }

        /// <summary>
        /// Возвращает список имен файлов хроматограмм.
        /// </summary>
        public IList<string> Chromatograms
        {
            get
            {
                lock (this)
                {
                    if (_isDisposed) throw new Exception("Объект уже уничтожен");
                    // Другие потоки и используемые объекты не синхронизированы чтобы избежать dead-locks
                    return _chromatograms ?? ChromatogramWatcher.Files;
                }
            }
        }

        /// <summary>
        /// Возвращает список имен файлов масс спектров.
        /// </summary>
        public IList<string> MSDFiles
        {
            get
            {
                lock (this)
                {
                    if (_isDisposed) throw new Exception("Объект уже уничтожен");
                    // Другие потоки и используемые объекты не синхронизированы чтобы избежать dead-locks
                    return _msdFiles ?? MsdFileWatcher.Files;
                }
            }
        }

        /// <summary>
        /// Watcher для файлов хроматограмм.
        /// </summary>
        internal DirectoryWatcherEx ChromatogramWatcher => (_chromatogramWatcher ?? (_chromatogramWatcher = new DirectoryWatcherEx(IsCacheValid ? _cache.Chromatograms : null, PathChromatograms, $"*{ChromatogramFileExtension}")));

        /// <summary>
        /// Watcher для файлов методов.
        /// </summary>
        internal DirectoryWatcherEx MethodWatcher => (_methodWatcher ?? (_methodWatcher = new DirectoryWatcherEx(IsCacheValid ? _cache.Methods : null, PathMethods, $"*{MethodFileExtension}")));

        /// <summary>
        /// Watcher для файлов масс спектров.
        /// </summary>
        internal DirectoryWatcherEx MsdFileWatcher => (_msdFileWatcher ?? (_msdFileWatcher = new DirectoryWatcherEx(IsCacheValid ? _cache.MSDFiles : null, PathChromatograms, $"*{MSDFileExtension}")));

        /// <summary>
        /// Имена файлов методов.
        /// </summary>
        public IEnumerable<string> EnumerableMethods
        {
            get
            {
                if (!Directory.Exists(PathMethods)) return Enumerable.Empty<string>();
                return Directory.EnumerateFiles(PathMethods, $"*{MethodFileExtension}").Select(System.IO.Path.GetFileName);
            }
        }

        /// <summary>
        /// Возвращает список имен файлов методов.
        /// </summary>
        public IList<string> Methods
        {
            get
            {
                lock (this)
                {
                    if (_isDisposed) throw new Exception("Объект уже уничтожен");
                    // Другие потоки и используемые объекты не синхронизированы чтобы избежать dead-locks
                    return _methods ?? MethodWatcher.Files;
                }
            }
        }

        #endregion

        #region Методы

        /// <summary>
        /// Сбрасывает кеш и перечитывает проект.
        /// </summary>
        public void UpdateFiles()
        {
            // Only watchers that already exist are refreshed; SaveCache does nothing when the
            // project has no cache.
            var watcher = _chromatogramWatcher;
            watcher?.UpdateFiles();
            watcher = _methodWatcher;
            watcher?.UpdateFiles();
            watcher = _msdFileWatcher;
            watcher?.UpdateFiles();
            SaveCache();
        }

        /// <summary>
        /// Сбрасывает кеш для коллекции методов и перечитывает их снова.
        /// </summary>
        public void UpdateMethods()
        {
            var watcher = _methodWatcher;
            watcher?.UpdateFiles();
            SaveCache();
        }

        /// <summary>
        /// Создает имя хроматограммы основываясь на текущем времени и папке проекта.
        /// Используется для того чтобы не было конфликтов имен.
        /// </summary>
        /// <param name="dateTime">Дата. =default - будет взято текущее время.</param>
        /// <param name="number">Используется лишь в случае если требуется добавить число к окончанию имени.</param>
        /// <param name="suffix">Добавляет строку в конец файла через пробел.</param>
        public string NewChromatogram(DateTime dateTime = default, int number = 0, string suffix = null) => GetNewChromatogram(PathChromatograms, dateTime, number, suffix);

        private static string GetNewChromatogram(string chromatogramPath, DateTime dateTime = default, int number = 0, string suffix = null)
        {
            if (dateTime == default)
                dateTime = DateTime.Now;
            suffix = ProjectManager.GetValidFileName(suffix);
            // Existence is checked but nothing is created, so two callers can receive the same
            // free name before either writes the file.
            while (true)
            {
                // Name format is "yyyy-MM-dd HH-mm-ss[ NNNN][ suffix].chrx", e.g. 2024-03-05
                // 14-07-09 0012 run.chrx for number 12 and suffix "run"; number is padded to four
                // digits only when positive.
                var name = $"{dateTime.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture)}{(number > 0 ? " " + number.ToString("d4", CultureInfo.InvariantCulture) : null)}{(!string.IsNullOrEmpty(suffix) ? " " + suffix : null)}{ChromatogramFileExtension}";
                if (!File.Exists(System.IO.Path.Combine(chromatogramPath, name)))
                    return name;
                // On a clash the time moves forward one second and number stays fixed, so the
                // returned name may carry a later time than requested.
                dateTime = dateTime.AddSeconds(1);
            }
        }

        /// <summary>
        /// Создает полное имя хроматограммы основываясь на текущем времени и папке проекта.
        /// Используется для того чтобы не было конфликтов имен.
        /// </summary>
        /// <param name="dateTime">Дата. =default - будет взято текущее время.</param>
        /// <param name="number">Используется лишь в случае если требуется добавить число к окончанию имени.</param>
        /// <param name="suffix">Добавляет строку в конец файла через пробел.</param>
        public string NewChromatogramFullName(DateTime dateTime = default, int number = 0, string suffix = null) => GetFullChromatogramName(NewChromatogram(dateTime, number, suffix));

        /// <summary>
        /// Формирует из имени хроматограммы (текущий проект) полное имя.
        /// </summary>
        /// <param name="fileName">Имя хроматограммы.</param>
        public string GetFullChromatogramName(string fileName) { var fn = System.IO.Path.IsPathRooted(fileName) ? System.IO.Path.GetFileName(fileName) : fileName; return System.IO.Path.Combine(PathChromatograms, fn); }

        /// <summary>
        /// Создает имя метода основываясь на имени и папке проекта.
        /// Используется для того чтобы не было конфликтов имен.
        /// </summary>
        /// <param name="prefix">Префикс имени метода.</param>
        /// <param name="number">Следующее значение.</param>
        public string NewMethod(string prefix = "method", int number = 0) => GetNewMethod(PathMethods, prefix, number);


        private static string GetNewMethod(string methodsPath, string prefix = "method", int number = 0)
        {
            prefix = ProjectManager.GetValidFileName(prefix);
            while (true)
            {
                // Gives "method.mthx", then "method 1.mthx", "method 2.mthx"; a starting number
                // above zero skips the bare prefix name.
                var name = $"{prefix}{(number > 0 ? " " + number.ToString(CultureInfo.InvariantCulture) : null)}{MethodFileExtension}";
                if (!File.Exists(System.IO.Path.Combine(methodsPath, name)))
                    return name;
                number++;
            }
        }

        /// <summary>
        /// Создает имя файла метода основываясь на имени и папке проекта.
        /// Используется для того чтобы не было конфликтов имен.
        /// </summary>
        public string NewMethodFullName(string prefix = "method", int number = 0) => GetFullMethodName(NewMethod(prefix, number));

        /// <summary>
        /// Формирует из имени метода (текущий проект) полное имя.
        /// </summary>
        /// <param name="fileName">Имя метода.</param>
        public string GetFullMethodName(string fileName) => System.IO.Path.Combine(PathMethods, fileName);

        /// <summary>
        /// Работает только с проектами А3.
        /// </summary>
        private static string CorrectAnalytic3Path(string path, string appendPath)
        {
            var isTrueProject = ProjectManager.IsTrueProject(path);
            // A relative path is taken as a project name under ProjectsPath and always gets the
            // subfolder appended, even when IsTrueProject is false.
            if (!System.IO.Path.IsPathRooted(path))
                return System.IO.Path.Combine(ProjectManager.ProjectsPath, path, appendPath);
            // A rooted path that is not an A3 project is returned unchanged, so files are placed
            // directly in that folder.
            return isTrueProject
                ? System.IO.Path.Combine(ProjectManager.AdjustToProjectsPath(path), appendPath)
                : path;
        }

        /// <summary>
        /// Создает полное имя хроматограммы основываясь на текущем времени и папке проекта.
        /// Используется для того чтобы не было конфликтов имен.
        /// </summary>
        /// <param name="projectPath">Путь к папке проекта.</param>
        /// <param name="dateTime">Дата. =default - будет взято текущее время.</param>
        /// <param name="number">Используется лишь в случае если требуется добавить число к окончанию имени.</param>
        /// <param name="suffix">Добавляет строку в конец файла через пробел.</param>
        public static string GetNewChromatogramFullName(string projectPath, DateTime dateTime = default, int number = 0, string suffix = null)
        {
            var path = CorrectAnalytic3Path(projectPath, ".chromatograms");
            var name = GetNewChromatogram(path, dateTime, number, suffix);
            return System.IO.Path.Combine(path, name);
        }

        /// <summary>
        /// Создает полное имя метода основываясь на имени и папке проекта.
        /// Используется для того чтобы не было конфликтов имен.
        /// </summary>
        /// <param name="projectPath">Путь к папке проекта.</param>
        /// <param name="prefix">Префикс имени метода.</param>
        /// <param name="number">Следующее значение.</param>
        public static string GetNewMethodFullName(string projectPath, string prefix = "method", int number = 0)
        {
            var path = CorrectAnalytic3Path(projectPath, ".methods");
            var name = GetNewMethod(path, prefix, number);
            return System.IO.Path.Combine(path, name);
        }

        /// <summary>
        /// Формирует из имени хроматограммы полное имя.
        /// </summary>
        /// <param name="projectPath">Путь к папке проекта.</param>
        /// <param name="chromatogramFileName">Имя хроматограммы.</param>
        public static string GetChromatogramFullName(string projectPath, string chromatogramFileName)
        {
            var path = CorrectAnalytic3Path(projectPath, ".chromatograms");
            return System.IO.Path.Combine(path, System.IO.Path.GetFileName(chromatogramFileName));
        }

        /// <summary>
        /// Формирует из имени метода полное имя.
        /// </summary>
        /// <param name="projectPath">Путь к папке проекта.</param>
        /// <param name="methodFileName">Имя метода.</param>
        public static string GetMethodFullName(string projectPath, string methodFileName)
        {
            var path = CorrectAnalytic3Path(projectPath, ".methods");
            return System.IO.Path.Combine(path, System.IO.Path.GetFileName(methodFileName));
        }

        /// <summary>
        /// Проверяет наличие папок хроматограмм и методов и создает отсутствующие. Возвращает истину, если какой-либо из папок не было
        /// или в корневой папке проекта наличествуют хроматограммы или методы.
        /// </summary>
        private bool CheckForOld()
        {
            var hasChromatograms = !Directory.Exists(PathChromatograms);
            var hasMethods = !Directory.Exists(PathMethods);
            // Despite their names, hasChromatograms and hasMethods are true when the folder is
            // missing; the non-short-circuit | makes both checks run before || decides whether to
            // scan the root.
            var result = hasChromatograms | hasMethods || Directory.EnumerateFiles(Path).Any(name =>
                {
                    var ext = System.IO.Path.GetExtension(name);
                    if (string.IsNullOrEmpty(ext)) return false;
                    ext = ext.ToLower(CultureInfo.InvariantCulture);
                    return (ext == ChromatogramFileExtension) || (ext == MethodFileExtension);
                });
            // Folders are created only after the check, so the result still reports them as
            // missing on this call.
            if (hasChromatograms) Directory.CreateDirectory(PathChromatograms);
            if (hasMethods) Directory.CreateDirectory(PathMethods);
            return result;
        }

        /// <summary>
        /// Получает полное имя файла приемника.
        /// </summary>
        /// <param name="fileName">Имя файла источника.</param>
        /// <param name="destPath">Путь файла приемника.</param>
        private string GetDestName(string fileName, string destPath) => System.IO.Path.Combine(destPath, System.IO.Path.GetFileName(fileName));

        /// <summary>
        /// Переименовывает файл и обрабатывает конфликты имен.
        /// </summary>
        /// <param name="newFileName">Существующий файл.</param>
        /// <param name="oldFileName">Существующий файл.</param>
        private void RenameFile(string oldFileName, string newFileName)
        {
            var fileName = newFileName;
            var i = 0;
            // Appends a counter to the whole name, e.g. "a.chrx.old" then "a.chrx.old1",
            // "a.chrx.old2"; after 999 tries the loop stops and File.Move may throw because the
            // name exists.
            while (File.Exists(fileName))
            {
                i++;
                fileName = $"{newFileName}{i}";
                if (i > 999) break;
            }
            File.Move(oldFileName, fileName);
        }

        /// <summary>
        /// Перемещает файл обрабатывая конфликты имен.
        /// </summary>
        private void MoveFileSafe(string sourceFileName, string destFileName)
        {
            if (File.Exists(destFileName))
            {
                var fileDate = File.GetLastWriteTime(destFileName);
                // When the target already exists, the newer file by last write time wins the name;
                // the older one is renamed with the .old suffix and kept beside it.
                if (File.GetLastWriteTime(sourceFileName) > fileDate) // Новый файл
                {
                    RenameFile(destFileName, destFileName + Old);
                }
                else
                {
                    // The source is older, so it stays in its folder under a .old name and is not
                    // moved.
                    RenameFile(sourceFileName, sourceFileName + Old);
                    return;
                }
            }
            File.Move(sourceFileName, destFileName);
        }

        /// <summary>
        /// Перемещает файл обрабатывая конфликты имен и перемещает все масс спектры.
        /// </summary>
        /// <param name="sourceFileName">Абсолютное имя существующего файла.</param>
        /// <param name="destPath">Новый путь файла.</param>
        /// <param name="checkMsd">True - перемещает файлы msd, false - иначе.</param>
        private void MoveFile(string sourceFileName, string destPath, bool checkMsd)
        {
            // Any failure while moving one file is swallowed, so ConvertToNew carries on with the
            // rest and the file stays in the root.
            try
            {
                var destFile = GetDestName(sourceFileName, destPath);
                MoveFileSafe(sourceFileName, destFile);
                if (checkMsd)
                {
                    var msd = System.IO.Path.ChangeExtension(sourceFileName, MSDFileExtension);
                    if (File.Exists(msd))
                        MoveFileSafe(msd, GetDestName(msd, destPath));
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Обновляет состояние файлов проекта, выполняя заданный метод.
        /// </summary>
        public void Refresh()
        {
            ConvertToNew();
        }

        /// <summary>
        /// Выполняет перенос хроматограмм и методов в специализированные папки (так же переносит и масс спектры).
        /// </summary>
        private void ConvertToNew()
        {
            // Переносим файлы в спец папки, массс спектры тоже переносим
            foreach (var oldFile in Directory.EnumerateFiles(Path))
            {
                var ext = System.IO.Path.GetExtension(oldFile);
                if (string.IsNullOrEmpty(ext)) continue;
                if (ext.ToLower(CultureInfo.InvariantCulture) == MethodFileExtension)
                {
                    // Переносим и масс спектр
                    MoveFile(oldFile, PathMethods, true);
                }
                // A chromatogram goes with its side files: TIC (.msdx), search result (.msr) and
                // 3D channels (.mchx, .mchx1...).
                else if (new[] { ChromatogramFileExtension, MSDFileExtension, ".msr" }.Contains(ext.ToLower(CultureInfo.InvariantCulture))
                         || ext.ToLower(CultureInfo.InvariantCulture).StartsWith(Channel3DFileExtension, StringComparison.Ordinal))
                    MoveFile(oldFile, PathChromatograms, false);
            }
        }

        /// <summary>
        /// Если true - то это проект А3, false иначе.
        /// </summary>
        public bool IsTrueProject { get; private set; }

        /// <summary>
        /// Хранилища не существует - работаем с обычными файлами расширений chrx и mthx.
        /// Ни какой инициализации не производиться.
        /// </summary>
        private void DoFalseProjectAction()
        {
            _chromatograms = new SingleObservableCollection(EnumerableChromatograms);
            _methods = new SingleObservableCollection(EnumerableMethods);
            _msdFiles = new SingleObservableCollection(EnumerableMSDFiles);
        }

        /// <summary>
        /// Сравнивает объекты на равенство.
        /// </summary>
        /// <param name="path">Объект для сравнения с self.</param>
        public bool IsSameProject(string path) => (ProjectManager.IsTrueProject(path) ? ProjectManager.AdjustToProjectsPath(path) : path) == Path;

        /// <summary>
        /// Is GLP mode
        /// </summary>
        private bool IsGLPMode { get; set; }

        /// <summary>
        /// Оригинальный путь.
        /// </summary>
        public string OriginalPath { get;private set; }

        /// <summary>
        /// Создает новый экземпляр класса <see cref="Project"/>.
        /// </summary>
        /// <param name="path">Путь к папке проекта. Если пусто, кеширование не работает.</param>
        /// <param name="useCache">True - используется кеширование, false - иначе.</param>
        internal Project(string path, bool useCache = true)
        {
            OriginalPath = path;
            // Если требуется нарушить логику проекта, например, параметры запуска позволяют
            // открыть файл который не в папке проекта, то работа ведется с объектом-заглушкой
            if (string.IsNullOrEmpty(path))
            {
                _chromatograms = new List<string>();
                _methods = new List<string>();
                _msdFiles = new List<string>();
                IsTrueProject = false;
                // Assigns the field, not Path, so PathChromatograms and PathMethods stay null for
                // the "*" placeholder project.
                _path = "*";
                return;
            }
            IsTrueProject = ProjectManager.IsTrueProject(path);
            Path = IsTrueProject ? ProjectManager.AdjustToProjectsPath(path) : path;

            // Folders that are not A3 projects get fixed snapshots of their files with no watchers
            // and no cache.
            if (!IsTrueProject)
            {
                DoFalseProjectAction();
                return;
            }

            //приоритетен не кеш и загрузка списков файлов, а реальные директории проекта
            var forceInit = true;
            
            // Проверяем состояние проекта
            if (!IsGLPMode && CheckForOld())
            {
                forceInit = false;
                ConvertToNew();
            }
            UseCache= IsGLPMode || useCache;
            // Reset to false before the cache is read, so watchers created during SubScribe below
            // use the cache only if it was found valid.
            IsCacheValid = IsGLPMode || false;
            if (useCache)
            {
                _cache = new ChromatogramsCache(Path);
                _cache.Init();
                // The cache counts as valid only when no files were just moved out of the project
                // root (forceInit) and CheckIsCacheValid passes; otherwise the watchers start
                // without cached lists and the cache is rewritten below.
                IsCacheValid = IsGLPMode || (forceInit && CheckIsCacheValid());
                if (IsGLPMode)
                {
                    _chromatograms =_cache.Chromatograms;
                   _methods = _cache.Methods;
                    _msdFiles = _cache.MSDFiles;
                }
                else
                {
                    // Reading these properties creates the watchers; the handlers save the cache
                    // whenever any of the lists changes.
                    SubScribe(Chromatograms);
                    SubScribe(Methods);
                    SubScribe(MSDFiles);
                   _cache.CacheType = CacheListType.ChromatogramsAndMsd;
                }

                if (!IsCacheValid) {
                 // Without a valid cache the freshly scanned lists are written out at once so the
                 // next open can reuse them.
                 lock (this)
                        SaveCache();
                }
            }
        }

        /// <summary>
        /// Проверка кеша.
        /// </summary>
        private bool CheckIsCacheValid()
        {
            try
            {
                if (_cache == null) return false;
                var fileName = _cache.FileName;
                if (!File.Exists(fileName)) return false;
                // На случай если внутренний кеш не содержит файлов хроматограмм
                if (!_cache.Chromatograms.Any()) return false;
                if (_cache.CacheType == CacheListType.None) return false;
                if (new FileInfo(fileName).Length == 0) return false;
                var dateChromatograms = File.GetLastWriteTimeUtc(PathChromatograms);
                // Chromatograms are compared by last write time but methods by last access time,
                // so the result depends on both timestamps being no newer than the cache file.
                var dateMethods = File.GetLastAccessTimeUtc(PathMethods);
                var dateCacheFile = File.GetLastWriteTimeUtc(fileName);
                return (dateCacheFile >= dateChromatograms) && (dateCacheFile >= dateMethods);
            }
            catch (Exception)
            {
                // Локер
                return false;
            }
        }

        /// <summary>
        /// Подписаться.
        /// </summary>
        private void SubScribe(IEnumerable<string> collection)
        {
            if (!(collection is INotifyCollectionChanged chCol)) return;
            chCol.CollectionChanged -= colChanged_CollectionChanged;
            chCol.CollectionChanged += colChanged_CollectionChanged;
        }

        /// <summary>
        /// Runs under the same lock as Dispose, so a change arriving after disposal does not write
        /// to a released cache.
        /// </summary>
        private void colChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            lock (this)
            {
                if (_isDisposed) return;
                SaveCache();
            }
        }

        /// <summary>
        /// Сохранить кэш.
        /// </summary>
        private void SaveCache()
        {
            // Does nothing when the project was built without cache or is already disposed.
            if (_cache == null) return;
            _cache.Chromatograms =ChromatogramWatcher.InternalFiles;
            _cache.Methods = MethodWatcher.InternalFiles;
            _cache.MSDFiles = MsdFileWatcher.InternalFiles;
            _cache.SaveCahce();
        }

        /// <summary>
        /// Освобождает ресурсы.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (_isDisposed) return;
                if (UseCache)
                {
                    // UseCache mirrors useCache here, so _cache is not null whenever this runs.
                    _cache.Dispose();
                }
                Dispose(_chromatogramWatcher);
                Dispose(_methodWatcher);
                Dispose(_msdFileWatcher);
                // The fields are cleared after disposal; later reads of the list properties throw
                // instead of recreating watchers.
                _chromatogramWatcher = null;
                _methodWatcher = null;
                _msdFileWatcher = null;
                _cache = null;
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Освобождает ресурсы.
        /// </summary>
        private void Dispose(IDisposable obj) => obj?.Dispose();

        /// <summary>
        /// Имя проекта.
        /// </summary>
        /// <param name="name">Имя проекта или абсолютный путь к проекту.</param>
        public static string GetFullProjectName(string name) => ProjectManager.GetFullProjectName(name);

        /// <summary>
        /// Добавить хроматограмму в проект.
        /// </summary>
        /// <param name="chromatogramFolder">Путь к файлу хроматограмм</param>
        public void AddNewChromatogram(string chromatogramFolder)
        {
            // Only the file name is stored, so a rooted path from another folder is recorded as if
            // it lived in the chromatogram folder.
            var fn = System.IO.Path.IsPathRooted(chromatogramFolder) ? System.IO.Path.GetFileName(chromatogramFolder) : chromatogramFolder;
            // Writes to the cache list directly and not to the watcher; without cache the name goes
            // to the snapshot list, if there is one.
            if (_cache == null)
            {
                if (_chromatograms != null && !_chromatograms.Contains(fn)) _chromatograms.Add(fn);
                return;
            }
            _cache.Chromatograms.Add(fn);
            _cache.SaveCahce();
        }
        

        #endregion
    }
}
