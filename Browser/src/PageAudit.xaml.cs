/*
 * A WPF page that reads tab-separated audit journals kept under the GLP root folder, turns their
 * lines into Audit rows in AuditTrail, and shows them in a grid that can be filtered by computer,
 * user and date. ReadComputers scans every .txt journal to build the Computer list, with the
 * project, instrument and sequence journals that mention each computer name. OpenClick turns that
 * list, or a plain directory scan, into a context menu whose item Tags hold "computer*path";
 * LoadAuditFile then passes the chosen path to LoadAuditTrail and FillAuditTrailGrid.
 * Double-clicking a chromatogram or method row loads that package's own log through
 * LoadAuditChromatogram and lists its saved .bak revisions. BrowserSettings holds the shared state
 * (last loaded journal, selected computer), and a loader must fill AuditTrail before
 * FillAuditTrailGrid applies the computer filter and sets the header.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Account;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.GLPLibrary;
using Microsoft.Win32;
using OfficeOpenXml;

namespace Browser
{
    [Localizable(false)]
    public partial class PageAudit : INotifyPropertyChanged
    {
        #region Свойства

        /// <summary>
        /// Both loaders clear and refill this same collection rather than replacing it. The filters
        /// never change it: they assign filtered sequences to the grid's ItemsSource instead.
        /// </summary>
        public ObservableCollection<Audit> AuditTrail { get; set; }
        /// <summary>
        /// The constructor takes this by reference from NavigatorHelper.Instance.
        /// FillWatchedFilesGrid writes Group and LastChange straight onto these shared items.
        /// </summary>
        public ObservableCollection<WatchedFile> WatchedFiles { get; set; }
        /// <summary>
        /// FillVersionsGrid assigns this from NavigatorHelper. Until then it is null, and
        /// TabControlSelectionChanged returns early.
        /// </summary>
        public ObservableCollection<Version> Versions { get; set; }
        public List<string> ComputerList { get; set; }
        /// <summary>
        /// ReadComputers rebuilds this list. After a full run, the first entry has an empty Name,
        /// and the menu shows that entry as "all computers".
        /// </summary>
        public List<Computer> Computers { get; set; }

        private ObservableCollection<Revision> _revisions;

        /// <summary>
        /// Raises a change notification only when the whole collection is replaced. LoadRevisions
        /// clears and refills the existing instance instead.
        /// </summary>
        public ObservableCollection<Revision> Revisions
        {
            get { return _revisions; }
            set
            {
                _revisions = value;
                OnPropertyChanged("Revisions");
            }
        }

        private SolidColorBrush _headerBackground;
        /// <summary>
        /// This stays null until FillAuditTrailGrid assigns one of its four colours.
        /// AuditSaveAsXlsx reads its Color to paint the column-title row.
        /// </summary>
        public SolidColorBrush HeaderBackground
        {
            get { return _headerBackground; }
            set
            {
                _headerBackground = value;
                OnPropertyChanged("HeaderBackground");
            }
        }

        // Проверяем, стоит лиценция GLP и есть пользователи GLP, имеющие доступ к аудиту
        private bool _isShowDetailedAudit;
        /// <summary>
        /// The getter recomputes the flag on every read and overwrites the backing field. It
        /// requires all four conditions: GLP set up, a non-empty account list, an active user, and
        /// the ApplyGLP permission. A value given to the setter therefore lasts only until the next
        /// read, but the setter raises the notification that makes bindings call the getter again.
        /// </summary>
        public bool IsShowDetailedAudit
        {
            get
            {
                _isShowDetailedAudit = GLPCommon.Settings.IsGLPSetuped && AccountManager.Instance.Accounts.Count != 0 &&
                                       AccountManager.Instance.Active != null &&
                                       AccountManager.Instance.CheckPermissions(Permissions.ApplyGLP);
                return _isShowDetailedAudit;
            }
            set
            {
                _isShowDetailedAudit = value;
                OnPropertyChanged("IsShowDetailedAudit");
            }
        }

        private string _auditHeader;
        /// <summary>
        /// Besides being displayed, this text is compared with resource strings in
        /// FilterUserOnUnchecked and FilterApply to recognise the chromatogram and primary views.
        /// It also becomes part of the report file names and the XLSX sheet name.
        /// </summary>
        public string AuditHeader
        {
            get { return _auditHeader; }
            set
            {
                _auditHeader = value;
                OnPropertyChanged("AuditHeader");
            }
        }

        private string _auditFile;
        /// <summary>
        /// Holds the path of the journal or package currently in AuditTrail. ReloadClick chooses
        /// the loader by its extension, and AuditTrailGridDoubleClick copies it into
        /// _previousAuditFile.
        /// </summary>
        public string AuditFile
        {
            get { return _auditFile; }
            set
            {
                _auditFile = value;
                OnPropertyChanged("AuditFile");
            }
        }

        private bool _isShowRevisions;
        /// <summary>
        /// LoadRevisions sets this to true once a revision folder is found; BackClick sets it to
        /// false.
        /// </summary>
        public bool IsShowRevisions
        {
            get { return _isShowRevisions; }
            set
            {
                _isShowRevisions = value;
                OnPropertyChanged("IsShowRevisions");
            }
        }

        private Revision _selectedRevision;
        /// <summary>
        /// LoadRevisions sets this to the last entry, which is the current file.
        /// RevisionsSelectionChanged loads the package log of whichever revision it holds.
        /// </summary>
        public Revision SelectedRevision
        {
            get { return _selectedRevision; }
            set
            {
                _selectedRevision = value;
                OnPropertyChanged("SelectedRevision");
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler to a local before the null check, so a subscriber removed between the
        /// check and the call cannot make the call hit null.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Rebuilt from the distinct user names each time the user filter is checked.
        /// </summary>
        private List<string> _filterList = new List<string>();
        /// <summary>
        /// Non-empty only after drilling from a journal row into a package. BackClick tests only
        /// whether it is empty: empty means navigate back, non-empty means return to the journal.
        /// Its value is never reloaded.
        /// </summary>
        private string _previousAuditFile;

        /// <summary>
        /// The three collections are created before ReadComputers and LoadAuditTrail run, because
        /// both methods fill them.
        /// </summary>
        public PageAudit()
        {
            InitializeComponent();
            Computers = new List<Computer>();
            Revisions = new ObservableCollection<Revision>();
            AuditTrail = new ObservableCollection<Audit>();

            // This is a shared reference, not a copy, so changes made by NavigatorHelper show up
            // here.
            WatchedFiles = NavigatorHelper.Instance.WatchedFiles;

            // With no remembered journal, the page falls back to system.txt in the GLP root;
            // otherwise it reopens the last journal loaded.
            var defaultAudit = string.IsNullOrEmpty(BrowserSettings.Instance.LastLoadedAudit)
                ? Path.Combine(GLPCommon.RootFolder, "system.txt")
                : BrowserSettings.Instance.LastLoadedAudit;

            ReadComputers();
            // LoadAuditTrail stores the path in LastLoadedAudit, but only when the file exists.
            // PageLoaded reads that setting, so a fresh start shows system.txt.
            LoadAuditTrail(defaultAudit);
            _previousAuditFile = string.Empty;

            // The date filter defaults to the last month up to now. It only takes effect once
            // CheckFilterByDate is on.
            DateFilterFrom.SelectedDate = DateTime.Now.AddMonths(-1);
            DateFilterTo.SelectedDate = DateTime.Now;
        }

        /// <summary>
        /// Runs once the page is in the visual tree. The grid header, column visibility and
        /// computer filter depend on the journal already loaded by the constructor.
        /// </summary>
        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            FillAuditTrailGrid(BrowserSettings.Instance.LastLoadedAudit);
            FillWatchedFilesGrid();
            FillVersionsGrid();
        }

        /// <summary>
        /// Ищем всех компьютеров, присылавших задания на данный Browser.
        /// </summary>
        private void ReadComputers()
        {
            // If the root folder is missing, the method returns early and leaves Computers
            // unchanged, including any earlier entries.
            var rootFolder = GLPCommon.RootFolder;
            if (!Directory.Exists(rootFolder))
                return;

            // This list includes system.txt and every journal in any subfolder; both passes below
            // reuse it.
            var files = Directory.GetFiles(rootFolder, "*.txt", SearchOption.AllDirectories);
            // The empty-named entry added next goes first. OpenClick shows it as "all computers".
            Computers.Clear();
            // Добавляем пустого компьютера для отображения всех данных.
            Computers.Add
            (
                new Computer
                {
                    Name = string.Empty,
                    Projects = new List<string>(),
                    Instruments = new List<string>(),
                    Sequences = new List<string>()
                }
            );
            // Читаем системный аудит, ищем все компьютеры в нем, для каждого такого компьютера, ищем его journal.txt,
            // затем распределяем эти файлы по приборам и проектам.
            foreach (var file in files)
            {
                var text = File.ReadAllLines(file);
                foreach (var str in text)
                {
                    // A journal line holds tab-separated fields: date, user, event marker, object,
                    // description and, optionally, computer. Lines without the sixth field cannot
                    // name a computer and are skipped.
                    var split = str.Split('\t');
                    if (split.Length < 6)
                        continue;
                    var computer = split[5];
                    // Names are matched exactly, so each computer appears only once however many
                    // lines mention it.
                    if (Computers.FirstOrDefault(i => i.Name == computer) == null)
                        Computers.Add
                        (
                            new Computer
                            {
                                Name = computer,
                                Projects = new List<string>(),
                                Instruments = new List<string>(),
                                Sequences = new List<string>()
                            }
                        );
                }
            }
            // Second pass: each non-system journal whose full text contains the computer name
            // anywhere is filed by its path. For the empty-named entry, Contains("") is always
            // true, so it collects every journal.
            foreach (var computer in Computers)
            {
                foreach (var file in files)
                {
                    // Any path containing "system.txt" is skipped here, since the first pass
                    // already used it only for names.
                    if (file.Contains("system.txt"))
                        continue;
                    var text = File.ReadAllText(file);
                    if (!text.Contains(computer.Name))
                        continue;
                    // The three path checks are independent. A path that matches more than one
                    // pattern is added to more than one list.
                    if (file.IndexOf(@"panel\instruments", StringComparison.OrdinalIgnoreCase) != -1)
                        computer.Instruments.Add(file);
                    if (file.IndexOf(@"panel\sequences", StringComparison.OrdinalIgnoreCase) != -1)
                        computer.Sequences.Add(file);
                    if (file.IndexOf("projects", StringComparison.OrdinalIgnoreCase) != -1)
                        computer.Projects.Add(file);
                }
            }
        }

        /// <summary>
        /// Загружаем журнал аудита (system.txt или journal.txt).
        /// </summary>
        private void LoadAuditTrail(string file)
        {
            // mutex stays null unless the lock is acquired, and loaded becomes true only after the
            // whole file is parsed. The rewrite step below needs both.
            Mutex mutex = null;
            var loaded = false;
            try
            {
                // This return comes before any mutex is created, so nothing needs releasing.
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                    return;

                // The mutex name is the path with backslashes replaced, so other processes using
                // the same naming share the lock. WaitOne gives up after one second; the journal
                // is then read but not rewritten.
                var journalMutex = new Mutex(false, file.Replace(@"\", "_"));
                if (journalMutex.WaitOne(1000))
                    mutex = journalMutex;
                else
                    journalMutex.Dispose();

                // The file is read whether or not the lock was obtained.
                var strings = File.ReadAllLines(file);
                // AuditTrail is cleared only after a successful read. If reading throws, the
                // previous rows stay in place.
                AuditTrail.Clear();
                // Later checks override earlier ones. A path ending in
                // "Projects\A\.audit\journal.txt" gets the project header; "Reports\journal.txt"
                // gets the report header.
                if (file.Contains("system.txt"))
                    AuditHeader = Properties.Resources.AuditHeaderPrimary;
                if (file.IndexOf("Projects", StringComparison.OrdinalIgnoreCase) != -1)
                    AuditHeader = Properties.Resources.AuditHeaderProject;
                if (file.IndexOf(@"Panel\Instruments", StringComparison.OrdinalIgnoreCase) != -1)
                    AuditHeader = Properties.Resources.AuditHeaderInstrument;
                if (file.IndexOf(@"Panel\Sequences", StringComparison.OrdinalIgnoreCase) != -1)
                    AuditHeader = Properties.Resources.AuditHeaderSequence;
                if (file.IndexOf(@"Reports\journal.txt", StringComparison.OrdinalIgnoreCase) != -1)
                    AuditHeader = Properties.Resources.AuditHeaderReport;
                AuditFile = file;
                // Stores this journal as the one the constructor, BackClick and ReloadClick return
                // to. LoadAuditChromatogram does not change it.
                BrowserSettings.Instance.LastLoadedAudit = file;
                foreach (var str in strings)
                {
                    var split = str.Split('\t');
                    // At least five fields are needed; the computer field is optional and becomes
                    // empty when missing.
                    if (split.Length < 5)
                        continue;
                    var group = split[2];
                    // In system.txt, event markers get a "_" suffix unless the object is "GLP", so
                    // GetTextFromId uses the global-stream wording. For example, "[+]" becomes
                    // "[+]_", which shows AuditEventOn instead of AuditEventCreate.
                    if (file.Contains("system.txt") && (split[3] != "GLP"))
                        group += "_";
                    // The object id is translated first, then any "file:" text is removed, so file
                    // objects end up as bare paths.
                    var auditObject = GetTextFromId(split[3]).Replace("file:", "");
                    var date = ParseDate(split[0]);
                    var user = split[1];
                    // The two-character sequence \n in the file becomes a real newline. The
                    // rewrite below turns newlines back into that sequence.
                    var description = split[4].Replace("\\n", Environment.NewLine);
                    var computer = split.Length > 5 ? split[5] : string.Empty;
                    // A UsersChanged object also changes the event to "[u*]", whatever marker the
                    // line had.
                    if (auditObject == "UsersChanged")
                    {
                        group = "[u*]";
                        auditObject = Properties.Resources.AuditEventUsers;
                    }
                    if (auditObject == "UserLogin")
                        auditObject = Properties.Resources.AuditEventUser;
                    if (auditObject == "UserLogout")
                        auditObject = Properties.Resources.AuditEventUser;

                    // For chromatogram and method objects, only the latest line per object is
                    // kept. If three lines name the same .chrx path, one row remains, showing the
                    // third line's data in the position of the first.
                    if (auditObject.Contains(".chromatograms") || auditObject.Contains(".methods"))
                    {
                        var audit = AuditTrail.LastOrDefault(a => a.Object == auditObject);
                        if (audit != null)
                        {
                            audit.Date = date;
                            audit.User = user;
                            audit.Description = description;
                            audit.Event = GetTextFromId(group);
                            audit.EventOriginal = group;
                            audit.Computer = computer;
                            continue;
                        }
                    }
                    // Every other line becomes its own row, in file order.
                    var log = new Audit
                              {
                                  Date = date,
                                  User = user,
                                  Event = GetTextFromId(group),
                                  EventOriginal = group,
                                  Object = auditObject,
                                  Description = description,
                                  Computer = computer
                              };
                    AuditTrail.Add(log);
                }
                loaded = true;
            }
            catch (Exception ex)
            {
                StaticLog.LogError("PageAudit | LoadAuditTrail | Загрузка журнала аудита");
                StaticLog.LogError(ex.ToString());
            }

            /* Сжатие только project-аудита */
            try
            {
                // Runs even when the load above failed, so the rewrite is skipped unless the
                // journal was read in full under the lock.
                if (file == null || !loaded || mutex == null)
                    return;
                // Only journals whose path contains "Projects" in any case are rewritten.
                if (file.IndexOf("Projects", StringComparison.OrdinalIgnoreCase) == -1)
                    return;

                // Rebuilds the file text from AuditTrail, one line per row in the same field
                // order. Chromatogram and method lines merged above are therefore written only
                // once. Each date is written with "GMT" and its offset, which ParseDate removes on
                // the next read. The object is written in its translated, "file:"-free form, and
                // the event as EventOriginal, including any "_".
                var engaged = string.Empty;
                foreach (var audit in AuditTrail)
                {
                    engaged += string.Format("{0:yyyy-MM-dd HH:mm:ss \"GMT\"zzz}\t{1}\t{2}\t{3}\t{4}\t{5}\r\n",
                                             audit.Date, audit.User, audit.EventOriginal, audit.Object,
                                             audit.Description.Replace(Environment.NewLine, "\\n"), audit.Computer);
                }
                // The write runs inside the impersonation scope from SecureUser.TryImpersonate,
                // while the journal lock is still held.
                using (SecureUser.TryImpersonate())
                    File.WriteAllText(file, engaged, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                StaticLog.LogError("PageAudit | LoadAuditTrail | Сжатие журнала аудита");
                StaticLog.LogError(ex.ToString());
            }
            finally
            {
                // The finally belongs to the rewrite try, so it also runs on the early returns
                // above. It releases the lock only if it was acquired.
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex.Dispose();
                }
            }
        }

        /// <summary>
        /// Загружаем аудит хроматограммы.
        /// </summary>
        private void LoadAuditChromatogram(string file)
        {
            // Uses the same path-derived mutex name as LoadAuditTrail. The package is read even if
            // the lock was not obtained within one second. Nothing is caught here, so exceptions
            // go to the caller.
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return;

            var mutex = new Mutex(false, file.Replace(@"\", "_"));
            var acquired = mutex.WaitOne(1000);
            try
            {
                // Only the log depth of the package is deserialised; its LogEntries become the
                // rows.
                var engaged = ChromatogramPackageSerializer.Deserialize(file, ChromatogramPackageDepth.Log).LogEntries;
                AuditTrail.Clear();
                // The header is chosen from the extension found in the path. AuditFile changes,
                // but LastLoadedAudit still points to the journal.
                if (file.Contains(".chrx"))
                    AuditHeader = Properties.Resources.AuditHeaderChromatogram;
                if (file.Contains(".mthx"))
                    AuditHeader = Properties.Resources.AuditHeaderMethod;
                AuditFile = file;
                foreach (var entry in engaged)
                {
                    var desription = string.Empty;
                    // Each property adds "Name: old -> new" plus a newline, with NUL characters
                    // turned into spaces. When NewValue is exactly "\0", only the name is added.
                    // For example, Flow with old 1.0 and new 1.2 gives "Flow: 1.0 -> 1.2".
                    foreach (var prop in entry.Properties)
                    {
                        var modification = prop.NewValue == "\0"
                                               ? string.Empty
                                               : ": " +
                                                 prop.OldValue.Replace("\0", " ") + " -> " +
                                                 prop.NewValue.Replace("\0", " ") + "\n";
                        desription += prop.Name + modification;
                    }
                    // Removes only the final newline, so a multi-property description has no empty
                    // last line.
                    if (desription.EndsWith("\n"))
                        desription = desription.Remove(desription.LastIndexOf("\n", StringComparison.OrdinalIgnoreCase));
                    // Package rows leave Computer and EventOriginal unset. The event comes from
                    // the operation name and the object from the entry name, both passed through
                    // GetTextFromId.
                    var audit = new Audit
                                {
                                    Date = entry.DateTime,
                                    User = entry.User,
                                    Event = GetTextFromId(entry.Operation.ToString()),
                                    Object = GetTextFromId(entry.Name),
                                    Description = desription
                                };
                    AuditTrail.Add(audit);
                }
            }
            finally
            {
                if (acquired)
                    mutex.ReleaseMutex();
                mutex.Dispose();
            }
        }

        /// <summary>
        /// Maps journal markers and object ids to resource text. A null id gives an empty string;
        /// any unknown id, such as a file path, is returned unchanged. Markers ending in "_" come
        /// from system.txt (see LoadAuditTrail); for some markers they differ from the plain form,
        /// for example "[-]_" gives AuditEventOff instead of AuditEventDelete.
        /// </summary>
        private static string GetTextFromId(string id)
        {
            switch (id)
            {
                case null:
                    return string.Empty;
                case "[!]": // рабочий журнал
                    return Properties.Resources.AuditEventAlarm;
                case "[!]_": // глобальный поток
                    return Properties.Resources.AuditEventAlarm;
                case "[+]": // рабочий журнал
                    return Properties.Resources.AuditEventCreate;
                case "[+]_": // глобальный поток
                    return Properties.Resources.AuditEventOn;
                case "[*]":
                    return Properties.Resources.AuditEventChange;
                case "[-]": // рабочий журнал
                    return Properties.Resources.AuditEventDelete;
                case "[-]_": // глобальный поток
                    return Properties.Resources.AuditEventOff;
                case "[>]":
                    return Properties.Resources.AuditEventStart;
                case "[<]":
                    return Properties.Resources.AuditEventStop;
                case "[@]": // рабочий журнал
                    return Properties.Resources.AuditEventLogin;
                case "[@]_": // глобальный поток
                    return Properties.Resources.AuditEventLogin;
                case "[~]": // рабочий журнал
                    return Properties.Resources.AuditEventLogout;
                case "[~]_": // глобальный поток
                    return Properties.Resources.AuditEventLogout;
                case "[u*]":
                    return Properties.Resources.AuditEventUsersChanged;
                case "Method":
                    return Properties.Resources.AuditObjectMethod;
                case "Config":
                    return Properties.Resources.AuditObjectConfig;
                case "Service":
                    return Properties.Resources.AuditObjectService;
                case "Status":
                    return Properties.Resources.AuditObjectStatus;
                case "Error":
                    return Properties.Resources.AuditObjectError;
                case "Analysis":
                    return Properties.Resources.AuditObjectAnalysis;
                case "Series":
                    return Properties.Resources.AuditObjectSeries;
                case "Sequence":
                    return Properties.Resources.AuditObjectSequence;
                case "Execute":
                    return Properties.Resources.AuditEventExecute;
                case "Insert":
                    return Properties.Resources.AuditEventInsert;
                case "Update":
                    return Properties.Resources.AuditEventChange;
                case "GLP":
                    return Properties.Resources.AuditObjectGlp;
                default:
                    return id;
            }
        }

        /// <summary>
        /// Removes " GMT" and everything after it, ignoring case, then parses the rest exactly as
        /// "yyyy-MM-dd HH:mm:ss". A stamp that does not parse gives DateTime.MinValue, the out
        /// value TryParseExact leaves on failure.
        /// </summary>
        private static DateTime ParseDate(string date)
        {
            // это inspection отключаем, чтобы при проверке кода не ругался на захардкоженные строки
            // ReSharper disable LocalizableElement
            date = Regex.Replace(date, " GMT.*", "", RegexOptions.IgnoreCase);
            const string layout = "yyyy-MM-dd HH:mm:ss";
            DateTime result;
            DateTime.TryParseExact(date, layout, CultureInfo.CurrentCulture, DateTimeStyles.None, out result);
            // ReSharper restore LocalizableElement
            return result;
        }

        /// <summary>
        /// Создаем меню для открытия журналов аудита
        /// </summary>
        private void OpenClick(object sender, RoutedEventArgs e)
        {
            var context = new ContextMenu();
            var fst = new MenuItem
                      {
                          Header = Properties.Resources.AuditHeaderPrimary,
                          Tag = "*" + Path.Combine(GLPCommon.RootFolder, "system.txt")
                      };
            fst.Click += LoadAuditFile;
            context.Items.Add(fst);
            context.Items.Add(new Separator());

            /* Сортируем компьютеры по имени без учёта регистра */
            if (BrowserSettings.Instance.IsAuditByComputers)
            {
                // Rescans the disk on each click, so newly written journals appear without
                // reopening the page. The empty-named entry sorts first.
                ReadComputers();
                foreach (var computer in Computers.OrderBy(c => c.Name))
                {
                    var name = string.IsNullOrEmpty(computer.Name) ?
                        Properties.Resources.AuditComputerName + ": " + Properties.Resources.AuditAllComputers :
                        Properties.Resources.AuditComputerName + ": " + computer.Name;
                    var header = new MenuItem
                                 {
                                     Header = name,
                                     Icon = NavigatorHelper.GetIcon("IconComputer", 16)
                                 };

                    var projects = new MenuItem
                                   {
                                       Header = Properties.Resources.AuditOpenProject,
                                       Icon = NavigatorHelper.GetIcon("IconFolder", 16)
                                   };
                    foreach (var path in computer.Projects)
                    {
                        // Takes the text from "projects\" onward and strips that prefix and the
                        // journal tail. For example, "...\projects\Alpha\.audit\journal.txt"
                        // becomes "Alpha". These paths were filed by containing "projects", so
                        // IndexOf finds it.
                        var projectName = path.Substring(path.IndexOf(@"projects\", StringComparison.OrdinalIgnoreCase))
                                .Replace(@"projects\", "")
                                .Replace(@"\.audit\journal.txt", "");
                        fst = new MenuItem
                              {
                                  Header = projectName,
                                  Tag = string.Format("{0}*{1}", computer.Name, path)
                              };
                        fst.Click += LoadAuditFile;
                        projects.Items.Add(fst);
                    }
                    if (projects.Items.Count > 0)
                        header.Items.Add(projects);

                    var instruments = new MenuItem
                                      {
                                          Header = Properties.Resources.AuditOpenInstrument,
                                          Icon = NavigatorHelper.GetIcon("IconPanel", 16)
                                      };
                    foreach (var path in computer.Instruments)
                    {
                        // "...\panel\instruments\A1.txt" becomes "A1". Any subfolders after
                        // "instruments\" stay in the name.
                        var instrumentName = path.Substring(path.IndexOf(@"instruments\", StringComparison.OrdinalIgnoreCase))
                                .Replace(@"instruments\", "")
                                .Replace(".txt", "");
                        fst = new MenuItem
                              {
                                  Header = instrumentName,
                                  Tag = string.Format("{0}*{1}", computer.Name, path)
                              };
                        fst.Click += LoadAuditFile;
                        instruments.Items.Add(fst);
                    }
                    if (instruments.Items.Count > 0)
                        header.Items.Add(instruments);

                    var sequences = new MenuItem
                                    {
                                        Header = Properties.Resources.AuditOpenSequence,
                                        Icon = NavigatorHelper.GetIcon("IconSequences", 16)
                                    };
                    foreach (var path in computer.Sequences)
                    {
                        // Built the same way as the instrument names, for example
                        // "...\panel\sequences\S1.txt" becomes "S1".
                        var sequenceName = path.Substring(path.IndexOf(@"sequences\", StringComparison.OrdinalIgnoreCase))
                                .Replace(@"sequences\", "")
                                .Replace(".txt", "");
                        fst = new MenuItem
                              {
                                  Header = sequenceName,
                                  Tag = string.Format("{0}*{1}", computer.Name, path)
                              };
                        fst.Click += LoadAuditFile;
                        sequences.Items.Add(fst);
                    }
                    if (sequences.Items.Count > 0)
                        header.Items.Add(sequences);

                    // A computer is listed only if it has at least one project, instrument or
                    // sequence journal. A computer found only in system.txt gets no menu entry.
                    if(header.Items.Count > 0)
                        context.Items.Add(header);
                }
                // Returns here, so the flat directory menus below are built only when
                // audit-by-computer is off.
                context.IsOpen = true;
                return;
            }

            // Проекты
            var project = new MenuItem
                          {
                              Header = Properties.Resources.AuditOpenProject,
                              Icon = NavigatorHelper.GetIcon("IconFolder", 16)
                          };
            var projectsPath = Path.Combine(GLPCommon.RootFolder, "projects");
            if (Directory.Exists(projectsPath))
            {
                foreach (var path in Directory.GetFiles(projectsPath, "*.txt", SearchOption.AllDirectories))
                {
                    // The project name is the journal's grandparent folder. For
                    // "...\projects\Alpha\.audit\journal.txt", the parent is ".audit" and the
                    // grandparent is "Alpha".
                    var name = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(path)));
                    fst = new MenuItem
                          {
                              Header = name,
                              Tag = string.Format("*{0}", path)
                          };
                    fst.Click += LoadAuditFile;
                    project.Items.Add(fst);
                }
                if (project.Items.Count > 0)
                    context.Items.Add(project);
            }

            // Приборы
            var instrument = new MenuItem
                             {
                                 Header = Properties.Resources.AuditOpenInstrument,
                                 Icon = NavigatorHelper.GetIcon("IconPanel", 16)
                             };
            // Instrument and sequence journals are listed from fixed subfolders and named by file
            // name without extension.
            var instrumentsPath = Path.Combine(GLPCommon.RootFolder, @"panel\instruments");
            if (Directory.Exists(instrumentsPath))
            {
                foreach (var path in Directory.GetFiles(instrumentsPath, "*.txt", SearchOption.AllDirectories))
                {
                    var name = Path.GetFileNameWithoutExtension(path);
                    fst = new MenuItem
                          {
                              Header = name,
                              Tag = string.Format("*{0}", path)
                          };
                    fst.Click += LoadAuditFile;
                    instrument.Items.Add(fst);
                }
                if (instrument.Items.Count > 0)
                    context.Items.Add(instrument);
            }

            // Последовательности
            var sequence = new MenuItem
                           {
                               Header = Properties.Resources.AuditOpenSequence,
                               Icon = NavigatorHelper.GetIcon("IconSequences", 16)
                           };
            var sequencesPath = Path.Combine(GLPCommon.RootFolder, @"panel\sequences");
            if (Directory.Exists(sequencesPath))
            {
                foreach (var path in Directory.GetFiles(sequencesPath, "*.txt", SearchOption.AllDirectories))
                {
                    var name = Path.GetFileNameWithoutExtension(path);
                    fst = new MenuItem
                          {
                              Header = name,
                              Tag = string.Format("*{0}", path)
                          };
                    fst.Click += LoadAuditFile;
                    sequence.Items.Add(fst);
                }
                if (sequence.Items.Count > 0)
                    context.Items.Add(sequence);
            }
            context.IsOpen = true;
        }

        /// <summary>
        /// The Tag is split at "*" into the computer and the path. Only a non-empty computer part
        /// changes LastSelectedComputerInAudit, which FillAuditTrailGrid's filter then reads. The
        /// journal is loaded before the grid is refreshed, because the filter works on AuditTrail.
        /// </summary>
        private void LoadAuditFile(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            var selected = item.Tag.ToString().Split('*');
            if (selected.Length < 2)
                return;
            if (!string.IsNullOrEmpty(selected[0]))
                BrowserSettings.Instance.LastSelectedComputerInAudit = selected[0];
            LoadAuditTrail(selected[1]);
            // обработки visibility у компьютеров вызывается внутри 
            FillAuditTrailGrid(selected[1]);
        }

        /// <summary>
        /// Applies the computer filter, sets the computer column's visibility, scrolls to the last
        /// row, then picks the header and colour from the path. It also overwrites any AuditHeader
        /// a loader set, for example a .chrx path under projects gets the project header.
        /// </summary>
        private void FillAuditTrailGrid(string path)
        {
            try
            {
                FilterByComputer();
                var selectedComputer = BrowserSettings.Instance.LastSelectedComputerInAudit;
                #region Показываем/скрываем столбец "Компьютер"

                // The column is found by comparing its header text with the AuditComputerName
                // resource, so it must match the XAML header.
                var computerColumn =
                    AuditTrailGrid.Columns.FirstOrDefault(
                        c => (string)c.Header == Properties.Resources.AuditComputerName);
                // The column is visible when the path is not a .chrx and audit-by-computer is off.
                // Otherwise it is visible only when no computer is selected. For example, in
                // by-computer mode with "PC2" selected it collapses, since every row shows PC2.
                if (computerColumn != null)
                    // Скрываем столбец с компьютером, если выбран конкретный компьютер
                    computerColumn.Visibility =
                        !path.Contains(".chrx") && !BrowserSettings.Instance.IsAuditByComputers
                            ? Visibility.Visible
                            : string.IsNullOrEmpty(selectedComputer)
                                ? Visibility.Visible
                                : Visibility.Collapsed;

                var lastItem = AuditTrailGrid.Items.Count;
                if (lastItem > 0)
                    AuditTrailGrid.ScrollIntoView(AuditTrailGrid.Items[lastItem - 1]);

                #endregion

                // The checks are independent, so the last match wins. The final step resets to the
                // gray primary look only for an empty path or one containing system.txt; any other
                // path returns with the colour chosen above.
                if (path.IndexOf("projects", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    AuditHeader = Properties.Resources.AuditHeaderProject;
                    HeaderBackground = new SolidColorBrush(Color.FromRgb(221, 255, 221));
                }
                if (path.IndexOf("instruments", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    AuditHeader = Properties.Resources.AuditHeaderInstrument;
                    HeaderBackground = new SolidColorBrush(Color.FromRgb(221, 235, 255));
                }
                if (path.IndexOf("sequences", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    AuditHeader = Properties.Resources.AuditHeaderSequence;
                    HeaderBackground = new SolidColorBrush(Color.FromRgb(255, 255, 221));
                }
                if (!string.IsNullOrEmpty(path) && !path.Contains("system.txt"))
                    return;
                AuditHeader = Properties.Resources.AuditHeaderPrimary;
                HeaderBackground = new SolidColorBrush(Color.FromRgb(240, 240, 240));
            }
            catch (Exception ex)
            {
                StaticLog.LogError(ex.ToString());
            }
        }

        private void FillWatchedFilesGrid()
        {
            foreach (var file in WatchedFiles)
            {
                // Methods and connections get their group label here. Files that no longer exist
                // show the deleted status instead of a change time.
                file.Group = file.IsMethod ? Properties.Resources.AuditGroupMethod : Properties.Resources.AuditGroupConnection;
                if (!file.IsExists)
                    file.LastChange = Properties.Resources.AuditStatusDeleted;
            }
            // Wrapping the collection in a view grouped by Group lets the grid show section
            // headers without changing WatchedFiles.
            var viewWatchedFiles = new ListCollectionView(WatchedFiles);
            if (viewWatchedFiles.GroupDescriptions != null)
                viewWatchedFiles.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
            WatchedFilesGrid.ItemsSource = viewWatchedFiles;
        }

        private void FillVersionsGrid()
        {
            // The collection is taken again from NavigatorHelper on each call.
            // TabControlSelectionChanged uses this field.
            Versions = NavigatorHelper.Instance.Versions;
            var viewVersions = new ListCollectionView(Versions);
            if (viewVersions.GroupDescriptions != null)
                viewVersions.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
            VersionsGrid.ItemsSource = viewVersions;
        }

        /// <summary>
        /// Фильтруем аудит по компьютерам
        /// </summary>
        private IEnumerable<Audit> FilterByComputer()
        {
            try
            {
                var computer = BrowserSettings.Instance.LastSelectedComputerInAudit;
                var source = !string.IsNullOrEmpty(computer)
                    ? AuditTrail.Where(p => p.Computer == computer)
                    : AuditTrail;
                // With no computer selected, the source is AuditTrail itself, an IList<Audit>, so
                // it is used live without copying. A filtered query is copied into a list.
                var list = source as IList<Audit> ?? source.ToList();
                AuditTrailGrid.ItemsSource = list.Count <= 0 ? AuditTrail : list;
                return list;
            }
            catch (Exception ex)
            {
                StaticLog.LogError(ex.ToString());
                return AuditTrail;
            }
        }

        /// <summary>
        /// Фильтруем по датам. В фильтр выводятся данные, начиная с "From" включительно по "To" не включительно.
        /// </summary>
        private void FilterByDate()
        {
            // Starts from the computer filter and replaces any user filter. From is an inclusive
            // lower bound. The upper bound is the date parsed from the To box's text plus one day,
            // so rows from the whole day shown in To pass, up to midnight after it.
            var list = FilterByComputer();
            AuditTrailGrid.ItemsSource = list.Where(
                p =>
                    p.Date >= DateFilterFrom.SelectedDate &&
                    p.Date <= DateTime.Parse(DateFilterTo.Text).AddDays(1));
        }

        private void DateFilterSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Date changes are ignored while the date checkbox is off. Errors from the filter are
            // only logged.
            if (CheckFilterByDate.IsChecked == false) 
                return;
            try
            {
                FilterByDate();
            }
            catch
            {
                StaticLog.LogError("PageAudit | DateFilterSelectedDateChanged");
            }
        }

        private void FilterUserOnChecked(object sender, RoutedEventArgs e)
        {
            _filterList.Clear();
            // Users are collected from the whole AuditTrail, not from the filtered view, in the
            // order they first appear. Empty names get no menu item.
            _filterList = AuditTrail.Select(p => p.User).Distinct().ToList();
            var context = new ContextMenu();
            foreach (var username in _filterList)
            {
                if (string.IsNullOrEmpty(username)) 
                    continue;
                var menu = new MenuItem { Header = username };
                menu.Click += FilterApply;
                context.Items.Add(menu);
            }
            context.IsOpen = true;
        }

        private void FilterUserOnUnchecked(object sender, RoutedEventArgs e)
        {
            // In the chromatogram or primary view, unchecking restores the full trail. Otherwise
            // it falls back to FilterByDate, which applies the computer filter and the date range.
            if (AuditHeader == Properties.Resources.AuditHeaderChromatogram ||
                AuditHeader == Properties.Resources.AuditHeaderPrimary)
            {
                AuditTrailGrid.ItemsSource = AuditTrail;
                return;
            }
            FilterByDate();
        }

        private void FilterApply(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            // In the chromatogram view, FilterByComputer is skipped, since package rows never have
            // a Computer. In every other view, the user filter sits on top of the computer filter.
            var list = (AuditHeader != Properties.Resources.AuditHeaderChromatogram) ? FilterByComputer() : AuditTrail;
            AuditTrailGrid.ItemsSource = list.Where(p => p.User == (string)item.Header);
        }

        private void FilterDateChecked(object sender, RoutedEventArgs e)
        {
            FilterByDate();
        }

        private void FilterDateUnchecked(object sender, RoutedEventArgs e)
        {
            // Dropping the date filter leaves only the computer filter; any user filter is also
            // cleared.
            AuditTrailGrid.ItemsSource = FilterByComputer();
        }

        /// <summary>
        /// Works out the revision folder from the file path. For
        /// "C:\W\Projects\A\.chromatograms\s1.chrx", projectPath is "C:\W", and the folder becomes
        /// "&lt;root&gt;\Projects\A\.audit\.chromatograms\s1.chrx" with that name as a directory.
        /// If the folder is missing, the list stays empty and the panel is not shown.
        /// </summary>
        private void LoadRevisions(string file)
        {
            Revisions.Clear();
            // Without "\Projects" (any case) in the file path no revisions are listed. The part
            // before it is replaced by the GLP root to find the audit copy.
            var projectsIndex = file.IndexOf(@"\Projects", StringComparison.OrdinalIgnoreCase);
            if (projectsIndex == -1)
                return;
            var projectPath = file.Remove(projectsIndex);
            var filePath = Path.GetDirectoryName(file);
            var fileName = Path.GetFileName(file);
            if (filePath == null)
                return;
            var path = filePath.Replace(".chromatograms", ".audit\\.chromatograms\\" + fileName)
                .Replace(projectPath, GLPCommon.RootFolder);
            if (!Directory.Exists(path))
                return;
            // Each .bak file in that folder becomes a revision named after its file name. The
            // current file is added last, so Revisions.Last() selects it.
            foreach (var p in Directory.GetFiles(path, "*.bak"))
                Revisions.Add(new Revision { Name = Path.GetFileNameWithoutExtension(p), Path = p });
            Revisions.Add(new Revision { Name = Path.GetFileNameWithoutExtension(file), Path = file });
            IsShowRevisions = true;
            SelectedRevision = Revisions.Last();
        }

        private void RevisionsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Loading a revision replaces AuditTrail with that package's log. Resetting
            // ItemsSource to the full trail drops any active filters; the grid then scrolls to the
            // newest entry.
            var revision = SelectedRevision;
            if (revision == null)
                return;
            LoadAuditChromatogram(revision.Path);
            AuditTrailGrid.ItemsSource = AuditTrail;
            if (AuditTrail.Count > 0)
                AuditTrailGrid.ScrollIntoView(AuditTrail.Last());
        }

        private void RevisionsMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var revision = SelectedRevision;
            if (revision == null)
                return;
            if (revision.Path == null)
                return;
            // Offers to save the selected revision, .bak or current, as a .chrx file in the user's
            // Documents folder by default. The copy overwrites an existing file and is then opened
            // with its shell association.
            var dialog = new SaveFileDialog
                         {
                             FileName = Path.GetFileNameWithoutExtension(revision.Path),
                             DefaultExt = ".chrx",
                             Filter = "Chromatograms (.chrx)|*.chrx",
                             InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                         };
            if (dialog.ShowDialog() == false)
                return;
            var fileName = dialog.FileName;
            try
            {
                var fileInfo = new FileInfo(revision.Path);
                fileInfo.CopyTo(fileName, true);
                System.Diagnostics.Process.Start(fileName);
            }
            catch (Exception ex)
            {
                StaticLog.LogError(ex.ToString());
            }
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            // Without a drill-down, Back leaves the page through navigation history. After a
            // drill-down, Back hides the revisions panel and reloads the journal named in
            // LastLoadedAudit.
            if (NavigationService != null && (NavigationService.CanGoBack && string.IsNullOrEmpty(_previousAuditFile)))
            {
                NavigationService.GoBack();
                _previousAuditFile = string.Empty;
                return;
            }
            IsShowRevisions = false;
            _previousAuditFile = string.Empty;
            LoadAuditTrail(BrowserSettings.Instance.LastLoadedAudit);
            FillAuditTrailGrid(BrowserSettings.Instance.LastLoadedAudit);
        }

        private void ReloadClick(object sender, RoutedEventArgs e)
        {
            // A .txt extension means a journal; anything else is reloaded as a package. The grid
            // then refreshes for LastLoadedAudit, which still names the journal after a
            // drill-down.
            if (Path.GetExtension(AuditFile) == ".txt")
                LoadAuditTrail(AuditFile);
            else
                LoadAuditChromatogram(AuditFile);
            FillAuditTrailGrid(BrowserSettings.Instance.LastLoadedAudit);
        }

        private void AuditSaveAsXps(object sender, RoutedEventArgs e)
        {
            try
            {
                // The AuditReport resource is a XAML template with !DATA!, !COMPUTER!, !HEADER!,
                // !FILE! and !DATE! placeholders, filled below with values passed through
                // SafeXamlChar.
                var engaged = Properties.Resources.AuditReport;
                var pages = string.Empty;
                var computer = BrowserSettings.Instance.LastSelectedComputerInAudit;

                // Rows come from the grid's current ItemsSource, so active user and date filters
                // apply. The computer filter is checked again on each row.
                foreach (Audit audit in AuditTrailGrid.ItemsSource)
                {
                    if (!string.IsNullOrEmpty(computer) && audit.Computer != computer)
                        continue;
                    // Empty user and description values become a single space, so every table cell
                    // gets a non-empty paragraph.
                    var user = string.IsNullOrEmpty(audit.User) ? " " : audit.User;
                    var description = string.IsNullOrEmpty(audit.Description) ? " " : audit.Description;
                    var date = audit.Date.ToString("yyyy-MM-dd HH:mm:ss");
                    pages += "<TableRow>" + Environment.NewLine;
                    pages += "<TableCell><Paragraph>" + date.SafeXamlChar() + "</Paragraph></TableCell>" +
                             Environment.NewLine;
                    pages += "<TableCell><Paragraph>" + user.SafeXamlChar() + "</Paragraph></TableCell>" +
                             Environment.NewLine;
                    pages += "<TableCell><Paragraph>" + audit.Object.SafeXamlChar() + "</Paragraph></TableCell>" +
                             Environment.NewLine;
                    pages += "<TableCell><Paragraph>" + audit.Event.SafeXamlChar() + "</Paragraph></TableCell>" +
                             Environment.NewLine;
                    pages += "<TableCell><Paragraph>" + description.SafeXamlChar() + "</Paragraph></TableCell>" +
                             Environment.NewLine;
                    pages += "</TableRow>" + Environment.NewLine;
                }

                engaged = engaged.Replace("!DATA!", pages);
                engaged = engaged.Replace("!COMPUTER!", computer.SafeXamlChar());
                engaged = engaged.Replace("!HEADER!", AuditHeader.SafeXamlChar());
                engaged = engaged.Replace("!FILE!", AuditFile.SafeXamlChar());
                engaged = engaged.Replace("!DATE!", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").SafeXamlChar());

                var reportPath = Path.Combine(Analytic3DataPath.Reports, "Audit");
                // The file name uses dashes in the time because ":" cannot appear in Windows file
                // names.
                var time = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
                var reportFullNamePath = Path.Combine(reportPath, AuditHeader + " " + time + ".xaml");

                // The report folder is created and the .xaml written under impersonation. If the
                // file is missing afterwards, the method stops before any conversion.
                using (SecureUser.TryImpersonate())
                {
                    if (!Directory.Exists(reportPath))
                        Directory.CreateDirectory(reportPath);
                    File.WriteAllText(reportFullNamePath, engaged, Encoding.UTF8);
                    if (!File.Exists(reportFullNamePath))
                        return;
                }

                // CreateXpsReport is given the .xaml path, and the .xps with the same base name is
                // then opened with its shell association.
                NavigatorHelper.CreateXpsReport(reportFullNamePath);
                System.Diagnostics.Process.Start(reportFullNamePath.Replace(Path.GetExtension(reportFullNamePath),
                    ".xps"));
            }
            catch (Exception ex)
            {
                StaticLog.LogError("PageAudit | " + "AuditSaveAsXps: " + ex.Message);
            }
        }

        private void AuditSaveAsXlsx(object sender, RoutedEventArgs e)
        {
            // The workbook is named after the header and the current time, in the same
            // Reports\Audit folder as the XPS report.
            var path = Path.Combine(Analytic3DataPath.Reports,
                string.Format("Audit\\{0} {1:yyyy-MM-dd HH-mm-ss}.xlsx",
                    AuditHeader, DateTime.Now));
            // The variable time holds AuditHeader and becomes the worksheet name.
            var time = AuditHeader;
            ExcelPackage package;

            // The package is first opened as the current user, then again under impersonation. If
            // both fail, a message with the path is shown and nothing is written.
            try
            {
                package = new ExcelPackage(new FileInfo(path));
            }
            catch
            {
                try
                {
                    using (SecureUser.TryImpersonate())
                    {
                        package = new ExcelPackage(new FileInfo(path));
                    }
                }
                catch
                {
                    MessageBox.Show(string.Format(Properties.Resources.ErrorExportXlsx, path));
                    return;
                }
            }

            var sheet = package.Workbook.Worksheets.Add(time);

            /* Ширины столбцов */
            sheet.Column(1).Width = 20.0;
            // Column widths follow the data layout: date, computer, user, a wide object column,
            // event, and a wide description column.
            sheet.Column(2).Width = 15.0;
            sheet.Column(3).Width = 15.0;
            sheet.Column(4).Width = 80.0;
            sheet.Column(5).Width = 15.0;
            sheet.Column(6).Width = 80.0;

            /* Заголовок отчета */
            sheet.Cells[1, 1].Value = AuditHeader;
            sheet.Cells[1, 2].Value = AuditFile;
            // Row 1 holds the header and file path, row 2 the bold coloured column titles, and
            // data starts at row 3.
            sheet.Row(2).Style.Font.Bold = true;
            sheet.Row(2).Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
            /* Окрашиваем строку заголовков в цвет HeaderBackground */
            var color = System.Drawing.Color.FromArgb(HeaderBackground.Color.A, HeaderBackground.Color.R,
                HeaderBackground.Color.G, HeaderBackground.Color.B);
            sheet.Row(2).Style.Fill.BackgroundColor.SetColor(color);
            sheet.Cells[2, 1].Value = Properties.Resources.AuditHeaderDate;
            sheet.Cells[2, 2].Value = Properties.Resources.AuditHeaderComputer;
            sheet.Cells[2, 3].Value = Properties.Resources.AuditHeaderUser;
            sheet.Cells[2, 4].Value = Properties.Resources.AuditHeaderObject;
            sheet.Cells[2, 5].Value = Properties.Resources.AuditHeaderEvent;
            sheet.Cells[2, 6].Value = Properties.Resources.AuditHeaderDescription;

            var i = 3;
            // Unlike the XPS export, this uses the whole AuditTrail and ignores any grid filters.
            foreach (Audit audit in AuditTrail)
            {
                sheet.Cells[i, 1].Value = audit.Date.ToString("yyyy-MM-dd HH:mm:ss");
                sheet.Cells[i, 2].Value = audit.Computer;
                sheet.Cells[i, 3].Value = audit.User;
                sheet.Cells[i, 4].Value = audit.Object;
                sheet.Cells[i, 5].Value = audit.Event;
                sheet.Cells[i, 6].Value = audit.Description;
                i++;
            }

            // Saving and signing are tried as the current user, then retried under impersonation.
            // Either failure in the retry shows the export error.
            try
            {
                package.SaveAs(new FileInfo(path));
                SignFile(path);
            }
            catch
            {
                try
                {
                    using (SecureUser.TryImpersonate())
                    {
                        package.SaveAs(new FileInfo(path));
                        SignFile(path);
                    }
                }
                catch
                {
                    MessageBox.Show(string.Format(Properties.Resources.ErrorExportXlsx, path));
                    return;
                }
            }

            // The workbook is opened with its shell association only if the file exists after
            // saving.
            if (File.Exists(path))
                System.Diagnostics.Process.Start(path);
        }

        /// <summary>
        /// Reopens the saved workbook from disk as an OPC package, signs it with
        /// PackageMd5Extension, and closes it. It must run after SaveAs, because it works on the
        /// file on disk.
        /// </summary>
        private static void SignFile(string fileName)
        {
            var package = System.IO.Packaging.Package.Open(fileName);
            PackageMd5Extension.Sign(package);
            package.Close();
        }

        private void AuditTrailGridDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var entry = (Audit)AuditTrailGrid.SelectedItem;
            if (entry == null)
                return;
            // A row's Object is used as a file path, and only .chrx and .mthx objects lead
            // anywhere. The current AuditFile is remembered before the package replaces
            // AuditTrail, then the grid is refreshed and the revisions are listed.
            var path = entry.Object;
            if (!path.Contains(".chrx") && !path.Contains(".mthx"))
                return;
            _previousAuditFile = AuditFile;
            LoadAuditChromatogram(path);
            FillAuditTrailGrid(path);
            LoadRevisions(path);
        }

        private void HelpClick(object sender, RoutedEventArgs e)
        {
            // One PageManuals instance is created on first use and reused, each call opening the
            // document for this help id. Without a NavigationService or a document path, nothing
            // happens.
            var path = NavigatorHelper.GetDocPathByHelpId("navigator_audit_trail");
            if (NavigationService == null || string.IsNullOrEmpty(path))
                return;
            if (NavigatorHelper.Manuals == null)
                NavigatorHelper.Manuals = new PageManuals(path);
            NavigationService.Navigate(NavigatorHelper.Manuals);
            NavigatorHelper.Manuals.OpenDocument(path);
        }

        private void ShowChangeLog(object sender, RoutedEventArgs e)
        {
            // Opens the change log for the current language with its shell association; it does
            // nothing if that file is missing.
            var fileName = Path.Combine(NavigatorHelper.PathDataBrowser,
                string.Format("ChangeLog\\changes_{0}.html", NavigatorHelper.Lang));
            if (!File.Exists(fileName)) 
                return;

            System.Diagnostics.Process.Start(fileName);
        }

        /// <summary>
        /// При переходе на вкладку "Версии" в буфер обмена записываются все версии программ в виде таблицы для вставки в Excel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Versions == null)
                return;
            if (!TabVersions.IsSelected)
                return;
            var engaged = string.Empty;
            var group = string.Empty;
            // Protected versions are skipped. A heading line is inserted when a Group containing
            // ":" differs from the last heading, so groups without ":" never start a heading. Each
            // version adds a line with the name passed through GetEnlargedString, a tab, and the
            // version value, ready to paste as two columns.
            foreach (var version in Versions.Where(v => !v.IsProtected))
            {
                if (version.Group.Contains(":") && (version.Group != group))
                {
                    engaged += Environment.NewLine + version.Group + Environment.NewLine;
                    group = version.Group;
                }
                engaged += NavigatorHelper.GetEnlargedString(version.Name) + "\t" + version.VersionValue + Environment.NewLine;
            }
            Clipboard.SetText(engaged);
        }
    }
}
