/*
 * Drives a WPF page with three jobs: building a software distribution on a removable drive for a
 * chosen order, filing Redmine issues with attachments, and printing an order's activation
 * password. The constructor loads the inputs from network shares, a local accounts file and
 * Redmine: OEM variants, orders from Software.xml, accounts, projects, USB drives and
 * special-document folders. It also starts a file watcher that reloads the orders whenever
 * Software.xml changes. Setting Order derives ActivationId, which in turn sets
 * IsActivationIdSetted, and these values gate distribution building. Bound properties raise
 * PropertyChanged by name so the XAML bindings refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;
using Browser.Helpers;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model.Helpers;
using Redmine.Net.Api;
using Redmine.Net.Api.Extensions;
using Redmine.Net.Api.Types;
using System.Xml;
using System.Text.RegularExpressions;
using System.Threading;
using Path = System.IO.Path;

namespace Browser

{
    public partial class PageBugCollector : Page, INotifyPropertyChanged
    {
        #region Constants

        // ReSharper disable once InconsistentNaming
        private const string DistribSource = @"\\fileserver.example\Groups\g08018\На диск\";
                                               
        // BrowserSettings' RedmineHost (Settings.xml) points the bug collector at another Redmine server.
        private static string RedmineHost => BrowserSettings.Instance.RedmineHost ?? "http://redmine.vendor.example";

        /// <summary>
        /// Comma-joined Redmine project identifiers; GetProjects keeps only projects whose
        /// identifier occurs within this string.
        /// </summary>
        private const string ProjectIds = "analytic3,analytic4";
        /// <summary>
        /// Share folder that holds Software.xml; ReadOrders and WatchOrders both use it.
        /// </summary>
        private const string OrdersPath = @"\\fileserver.example\V1\g08123\DataBase";

        #endregion

        #region Поля
        /// <summary>
        /// Backing list for UsbList; SetUsbList refills this same instance rather than replacing
        /// it.
        /// </summary>
        private ObservableCollection<string> _usbList = new ObservableCollection<string>();

        /// <summary>
        /// Null when GetProjects failed to read the Redmine project list.
        /// </summary>
        private List<RedmineProject> _redmineProjects;
        // ReSharper disable once InconsistentNaming
        private string _selectedOemVersion = Path.Combine(DistribSource, "_Основной");
        private string _selectedUsb;
        private string _selectedReportType;

        private string _taskDescription;
        private string _taskSubject;
        private string _attaches;

        private string _email;
        private string _company;
        private string _address;
        private string _contact;
        private string _phone;
        private string _diler;
        /// <summary>
        /// DateStart and DateEnd are both set to the current time in the constructor, and nothing
        /// else on this page reads them.
        /// </summary>
        private DateTime _dateStart;
        private DateTime _dateEnd;
        private string _order;
        private string _activationId;
        /// <summary>
        /// Kept in step with ActivationId by its setter: true exactly when the id is non-empty.
        /// </summary>
        private bool _isActivationIdSetted;
        /// <summary>
        /// Replaced wholesale by ReadOrders on each reload, including reloads raised from the
        /// file-watcher thread.
        /// </summary>
        private ObservableCollection<SoftwareOrder> _orders = new ObservableCollection<SoftwareOrder>();
        /// <summary>
        /// Set only by AccountChanged: true after a permitted account is chosen, false after a
        /// refused one.
        /// </summary>
        private bool _isAutorized;

        #endregion

        #region Свойства

        /// <summary>
        /// Bound flag telling the view whether the selected Redmine account passed the check in
        /// AccountChanged.
        /// </summary>
        public bool IsAutorized
        {
            get => _isAutorized;
            set
            {
                _isAutorized = value;
                OnPropertyChanged("IsAutorized");
            }
        }

        /// <summary>
        /// Chooses between task mode and trip mode in AttacheFile; it changes the target folder and
        /// the prompt shown when the subject is empty.
        /// </summary>
        public bool IsTask { get; set; }

        public ObservableCollection<string> UsbList
        {
            get => _usbList;
            set
            {
                _usbList = value;
                OnPropertyChanged("UsbList");
            }
        }

        /// <summary>
        /// Full path of the chosen OEM source folder, set by CreateDistribClick and read later by
        /// GetSoftwareInfo.
        /// </summary>
        public string SourcePath { get; set; }

        /// <summary>
        /// Аккаунты пользователей
        /// </summary>
        public List<RedmineAccount> Accounts { get; set; }

        public List<RedmineProject> RedmineProjects
        {
            get => _redmineProjects;
            set
            {
                _redmineProjects = value;
                OnPropertyChanged("RedmineProjects");
            }
        }

        /// <summary>
        /// Display names of the issue types; CreateTask maps "Баг" to tracker 1 and anything else
        /// to tracker 2.
        /// </summary>
        public string[] TaskType { get; set; }

        public string[] ReportType { get; set; }

        public string SelectedUsb
        {
            get => _selectedUsb;
            set
            {
                _selectedUsb = value;
                OnPropertyChanged("SelectedUsb");
            }
        }

        /// <summary>
        /// Supplies the Redmine login that CreateTask impersonates and the name that SaveNistInfo
        /// writes.
        /// </summary>
        public RedmineAccount SelectedAccount { get; set; }

        public RedmineProject SelectedRedmineProject { get; set; }

        /// <summary>
        /// Provides the profile name and the first two project paths used as build-script
        /// arguments; it may stay null for research orders.
        /// </summary>
        public Connection SelectedConnection { get; set; }

        /// <summary>
        /// Folder names only, each starting with an underscore, taken from the distribution source
        /// share in the constructor.
        /// </summary>
        public string[] OemVersions { get; set; }

        public string SelectedOemVersion
        {
            get => _selectedOemVersion;
            set
            {
                _selectedOemVersion = value;
                OnPropertyChanged("SelectedOemVersion");
            }
        }

        /// <summary>
        /// Subfolder names of the special-documentation share, filled by SetSpecialDocs.
        /// </summary>
        public string[] SpecialDocs { get; set; }

        public string SelectedSpecialDocs { get; set; }

        public string SelectedTaskType { get; set; }
        public string SelectedReportType
        {
            get
            {
                return _selectedReportType;
            }
            set
            {
                _selectedReportType = value;
                OnPropertyChanged("SelectedReportType");
            }
        }

        public string TaskDescription
        {
            get
            {
                return _taskDescription;
            }
            set
            {
                _taskDescription = value;
                OnPropertyChanged("TaskDescription");
            }
        }

        public string TaskSubject
        {
            get => _taskSubject;
            set
            {
                _taskSubject = value;
                OnPropertyChanged("TaskSubject");
            }
        }

        public string Attaches
        {
            get
            {
                return _attaches;
            }
            set
            {
                _attaches = value;
                OnPropertyChanged("Attaches");
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        public string Company
        {
            get
            {
                return _company;
            }
            set
            {
                _company = value;
                OnPropertyChanged("Company");
            }
        }

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
                OnPropertyChanged("Address");
            }
        }

        public string Contact
        {
            get
            {
                return _contact;
            }
            set
            {
                _contact = value;
                OnPropertyChanged("Contact");
            }
        }

        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                _phone = value;
                OnPropertyChanged("Phone");
            }
        }

        public string Diler
        {
            get
            {
                return _diler;
            }
            set
            {
                _diler = value;
                OnPropertyChanged("Diler");
            }
        }

        public DateTime DateStart
        {
            get
            {
                return _dateStart;
            }
            set
            {
                _dateStart = value;
                OnPropertyChanged("DateStart");
            }
        }

        public DateTime DateEnd
        {
            get
            {
                return _dateEnd;
            }
            set
            {
                _dateEnd = value;
                OnPropertyChanged("DateEnd");
            }
        }

        /// <summary>
        /// Setting the order immediately recomputes ActivationId, so callers never need to set
        /// both.
        /// </summary>
        public string Order
        {
            get => _order;
            set
            {
                _order = value;
                OnPropertyChanged("Order");
                // An empty order returns early inside SetActivationId and leaves the previous
                // ActivationId in place.
                SetActivationId(_order);
            }
        }

        public string ActivationId
        {
            get
            {
                return _activationId;
            }
            set
            {
                _activationId = value;
                // Derived flag is updated before the notification, so bindings on either property
                // see consistent values.
                IsActivationIdSetted = !string.IsNullOrEmpty(_activationId);
                OnPropertyChanged("ActivationId");
            }
        }

        public bool IsActivationIdSetted
        {
            get
            {
                return _isActivationIdSetted;
            }
            set
            {
                _isActivationIdSetted = value;
                OnPropertyChanged("IsActivationIdSetted");
            }
        }
        /// <summary>
        /// Order list deserialized from Software.xml; SetActivationId and OpenOrdersMenu search it
        /// by OrderNumber.
        /// </summary>
        public ObservableCollection<SoftwareOrder> Orders
        {
            get { return _orders; }
            set { _orders = value; OnPropertyChanged("Orders"); }
        }

        /// <summary>
        /// When set, the build script receives the "nist" option and the order is appended to the
        /// NIST log file.
        /// </summary>
        public bool IsNist { get; set; }
        /// <summary>
        /// When set, the build script receives the "addons" option and a languages file is written
        /// after the build.
        /// </summary>
        public bool IsAddons { get; set; }

        /// <summary>
        /// Upload tokens returned by Redmine for files small enough to attach directly; CreateTask
        /// attaches them and then clears the list.
        /// </summary>
        private readonly IList<Upload> _attachments = new List<Upload>();

        #endregion

        /// <summary>
        /// Loads all inputs in sequence. A missing share, or a missing accounts file, throws from
        /// the constructor because only GetProjects and ReadOrders catch their errors.
        /// </summary>
        public PageBugCollector()
        {
            InitializeComponent();

            // Only directories whose names start with "_" count as OEM variants.
            var dirs = Directory.GetDirectories(DistribSource, "_*");
            OemVersions = dirs.Select(Path.GetFileName).ToArray();

            // Orders must be loaded before anything derives an ActivationId from an order number.
            ReadOrders();
            // The watcher's events fire on a thread-pool thread, so later reloads run off the UI
            // thread.
            WatchOrders();

            // ActivationId is still null at this point, so this sets the flag to false.
            IsActivationIdSetted = !string.IsNullOrEmpty(ActivationId);

            IsTask = true;
            DateStart = DateTime.Now;
            DateEnd = DateTime.Now;

            TaskType = new[] { "Баг", "Фича" };
            ReportType = new[] { "ПНР", "ТО", "Ремонт", "Валидация", "Прочее" };

            // The account whose name matches the stored Tester setting is preselected; if none
            // matches, SelectedAccount stays null.
            Accounts = GetRedmineAccounts();
            var acc = Accounts.FirstOrDefault(a=>a.Name==BrowserSettings.Instance.Tester);
            SelectedAccount = acc;

            RedmineProjects = GetProjects();

            SetUsbList();
            SetSpecialDocs();

            // The manager is created once and reused for every upload in AttacheFile and every
            // issue in CreateTask.
            _redmineManager = new RedmineManager(RedmineHost, "<redmine-login>", "<redmine-password>", MimeFormat.Xml);

        }

        /// <summary>
        /// Parses one account per line as "name;login;password[;flags]". For example, "A;a;p;!"
        /// gives an admin account, "A;a;p" a non-admin one, and "A;a" is skipped. The result is
        /// sorted by name.
        /// </summary>
        private static List<RedmineAccount> GetRedmineAccounts()
        {
            var accounts = new List<RedmineAccount>();
            var accountsString= File.ReadAllLines(NavigatorHelper.PathRedmineAccounts);
            foreach (var account in accountsString)
            {
                var values = account.Split(';');
                if (values.Length < 3)
                    continue;

                // An account is admin when a fourth field exists and contains "!".
                var isAdmin = values.Length>3 && values[3].Contains("!");
                accounts.Add(new RedmineAccount { Name = values[0], Login = values[1], Password = values[2], IsAdmin = isAdmin });
            }
            
            return accounts.OrderBy(a => a.Name).ToList();
        }

        /// <summary>
        /// Rebuilds the list from removable drives only, preselects the first drive, and leaves
        /// SelectedUsb null when no drive is present.
        /// </summary>
        private void SetUsbList()
        {
            _usbList.Clear();

            foreach (var drive in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable))
                _usbList.Add(drive.Name);

            SelectedUsb = _usbList.FirstOrDefault();
            // Assigns the same instance again only to raise the UsbList notification.
            UsbList = _usbList;
        }

        /// <summary>
        /// Pulls projects.xml from Redmine and extracts id, name and identifier with a regex. The
        /// three elements must appear adjacent and in that order, with no whitespace between them.
        /// Results are filtered against ProjectIds and sorted by name. Any exception is shown to
        /// the user, and the method returns null.
        /// </summary>
        private static List<RedmineProject> GetProjects()
        {
            try
            {
                var str = NavigatorHelper.GetRedmineData("projects.xml");
                var matches = Regex.Matches(str, @"<id>(.*?)</id><name>(.*?)</name><identifier>(.*?)</identifier>",
                    RegexOptions.IgnoreCase);

                var projects = new List<RedmineProject>();

                foreach (Match match in matches)
                {
                    var id = match.Groups[3].Value;
                    // Group 3 is the identifier; the check is a substring search in the
                    // comma-joined ProjectIds.
                    if (!ProjectIds.Contains(id))
                        continue;

                    projects.Add(new RedmineProject
                    {
                        Id = match.Groups[1].Value,
                        Name = match.Groups[2].Value,
                        Identifier = id
                    });

                }

                return projects.OrderBy(p => p.Name).ToList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Joins the subfolder names with ';' and splits them again. With no subfolders, the result
        /// is an array holding one empty string rather than an empty array.
        /// </summary>
        private void SetSpecialDocs()
        {
            var strDocs = "";

            var dirs = Directory.GetDirectories(@"\\fileserver.example\V1\g08123\Специальная документация\");
            foreach (var dir in dirs)
                strDocs = $"{strDocs}{Path.GetFileName(dir)};";
            strDocs = strDocs.TrimEnd(';');

            SpecialDocs = strDocs.Split(';');
        }

        #region Events handlers

        /// <summary>
        /// Navigates back only when the page is hosted in a navigation container that has history.
        /// </summary>
        private void BackClick(object sender, RoutedEventArgs e)
        {
            if (NavigationService == null)
                return;
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        /// <summary>
        /// Menu items carry a Tag key. Two keys launch tools, some keys map to folders to open, and
        /// keys with no path leave it empty so nothing opens.
        /// </summary>
        private void OpenWelnovelFolder(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)sender;
            if (item == null)
                return;

            string path = string.Empty;
            switch (item.Tag.ToString())
            {
                case "Infocenter":
                    break;
                case "Setup":
                    Process.Start(@"\\fileserver.example\Groups\g08018\_ИЛ\Информация\CopyAndRunSetup.bat");
                    break;
                case "MakeSetup":
                    Process.Start(@"\\fileserver.example\Groups\g08018\_ИЛ\DistribMaker\DistribMaker.exe");
                    break;
                case "SetupCreationHistory":
                    break;
                case "TestVersions":
                    path = @"\\fileserver.example\V1\g08123\Тестовые версии ПО\";
                    break;
                case "CommonDocs":
                    path = @"\\fileserver.example\V1\g08123\";
                    break;
                case "ILCommon":
                    path = @"\\fileserver.example\V3\g08313\";
                    break;
                case "ILProjects":
                    path = @"\\fileserver.example\V1\g08116\";
                    break;
                case "Protocols":
                    path = @"\\fileserver.example\V1\g08119\";
                    break;
                case "Standards":
                    path = @"\\fileserver.example\v1\g08122\";
                    break;
                case "BTD":
                    path = @"\\fileserver.example\Groups\g08018\Для печати\";
                    break;
            }

            // An empty or unreachable path fails Directory.Exists, so unknown tags and unavailable
            // shares do nothing.
            if (Directory.Exists(path))
                Process.Start(path);
        }

        /// <summary>
        /// Opens the button's own context menu on a normal click.
        /// </summary>
        private void OpenFolderMenu(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;

            if (button.ContextMenu != null)
                button.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// The button's Tag holds a path relative to the Redmine host, which OpenRedmine appends
        /// after a slash.
        /// </summary>
        private void GotoRedmineButton(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;

            OpenRedmine(button.Tag.ToString());
        }

        private void GotoRedmineMenu(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            if (menu == null)
                return;

            OpenRedmine(menu.Tag.ToString());
        }

        /// <summary>
        /// Opens the URL with the system's default handler; RedmineHost falls back to a fixed
        /// address when the setting is null.
        /// </summary>
        private static void OpenRedmine(string url)
        {
            Process.Start($"{RedmineHost}/{url}");
        }

        /// <summary>
        /// Accounts flagged as admin can only be chosen by the Windows user whose name equals the
        /// account login; anyone may choose non-admin accounts. A permitted choice is saved as the
        /// Tester setting and the project list is reloaded. Errors are only logged.
        /// </summary>
        private void AccountChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var account = SelectedAccount;
                if (account == null)
                    return;

                // A refusal leaves SelectedAccount set to the refused account; only IsAutorized
                // turns false.
                if (Environment.UserName != account.Login && account.IsAdmin)
                {
                    MessageBox.Show("Вы не можете выбрать этого пользователя");
                    IsAutorized = false;
                    return;
                }

                BrowserSettings.Instance.Tester = account.Name;

                IsAutorized = true;
                RedmineProjects = GetProjects();
            }
            catch (Exception ex)
            {
                StaticLog.LogError(ex.Message);
            }
        }

        #endregion
        /// <summary>
        /// Validates the inputs on the UI thread and then queues the build on the thread pool. The
        /// checks run in order: OEM source folder exists, activation id present, a USB drive
        /// listed, order number present, and a connection chosen unless the order is a research
        /// one.
        /// </summary>
        private void CreateDistribClick(object sender, RoutedEventArgs e)
        {
            // Path.Combine returns the second argument when it is rooted, so both the full default
            // path and a bare folder name resolve to a full source path.
            SourcePath = Path.Combine(DistribSource, SelectedOemVersion);
            if (!Directory.Exists(SourcePath))
            {
                MessageBox.Show("Не найден источник OEM");
                return;
            }

            if (string.IsNullOrEmpty(ActivationId))
            {
                MessageBox.Show(@"ПО потребует активацию, но пароль для активации не задан. Пароль формируется при задании договора", @"Внимание", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (UsbList.Count < 1)
            {
                MessageBox.Show("Не подключена флэшка");
                return;
            }

            if (string.IsNullOrEmpty(Order))
            {
                MessageBox.Show("Не указан номер договора");
                return;
            }

            // Orders containing "/М" or "/Р" skip the connection requirement.
            var isResearch = Order.Contains("/М") || Order.Contains("/Р");

            if (SelectedConnection == null && !isResearch)
            {
                MessageBox.Show("Не выбрано соединение");
                return;
            }

            // The build runs off the UI thread, so the page stays responsive while the batch file
            // executes.
            ThreadPool.QueueUserWorkItem(w => CreateDistrib());

        }

        /// <summary>
        /// Writes the activation files to the drive, then builds the batch arguments and runs the
        /// OEM-specific script, waiting for it to finish. It then writes order.txt and, for addons,
        /// languages.txt. Any exception is logged and shown.
        /// </summary>
        private void CreateDistrib()
        {
            try
            {
                // Takes only the drive letter. For example, a selected drive of "E:\" gives "E",
                // and the first listed drive is used when none is selected.
                var usb = string.IsNullOrEmpty(SelectedUsb) ? UsbList[0].Substring(0, 1) : SelectedUsb.Substring(0, 1);

                // The activation id goes into two files: plain text under analytic3 and JSON under
                // the analytic4 resources. For example, an id of "123_4" becomes {"activationId":
                // "123_4"}.
                if (!string.IsNullOrEmpty(ActivationId))
                {
                    var folder3 = $@"{usb}:\analytic3";
                    var pathActivationJson = $@"{usb}:\analytic4\extra\site\n4\assets\resources";

                    if (!Directory.Exists(folder3))
                        Directory.CreateDirectory(folder3);

                    if (!Directory.Exists(pathActivationJson))
                        Directory.CreateDirectory(pathActivationJson);

                    var pathActivationTxt = Path.Combine(folder3, "activationId.txt");

                    var pathActivationId = Path.Combine(pathActivationJson, "activationId.json");

                    File.WriteAllText(pathActivationTxt, ActivationId, Encoding.UTF8);

                    // Built by string concatenation, so the id is written into the JSON without
                    // escaping.
                    var fileActivationId = "{\"activationId\": \"" + ActivationId + "\"}";
                    File.WriteAllText(pathActivationId, fileActivationId, Encoding.UTF8);
                }

                // Options are joined with "_". For example, NIST plus addons gives
                // "v2_nist_addons".
                var options = new List<string> { "v2" };
                if (IsNist)
                    options.Add("nist");
                if (IsAddons)
                    options.Add("addons");

                var addToName = options.Count > 0 ? string.Join("_", options) : "\"\"";

                var projects = Analytic3DataPath.Projects;

                var profilesDir = Path.Combine(NavigatorHelper.PathDataPanel20, "Profiles");
                // Profiles are matched by the connection name with invalid characters removed,
                // followed by any middle part and ".profile". Only the first match is passed on.
                var profile = $"{NavigatorHelper.RemoveIncorrectChars(SelectedConnection?.Name ?? "", "")}.*.profile";
                var profiles = Directory.GetFiles(profilesDir, profile);
                // Arguments that may be empty are passed as a pair of quotes so the script's
                // positional parameters stay aligned.
                var arg1 = profiles.Length > 0 ? $"\"{Path.GetFileName(profiles[0])}\"" : "\"\"";

                var arg2 = string.IsNullOrEmpty(SelectedSpecialDocs) ? "\"\"" : $"\"{SelectedSpecialDocs}\"";

                // When the connection is null, the lifted comparison null > 0 is false and the
                // argument becomes empty. Otherwise the project path is made relative by removing
                // the projects root and its backslash.
                var arg3 = SelectedConnection?.Projects.Count > 0 ? SelectedConnection.Projects[0].Replace(projects + "\\", "") : "";
                var arg4 = SelectedConnection?.Projects.Count > 1 ? SelectedConnection.Projects[1].Replace(projects + "\\", "") : "";

                var oemVersion = Path.GetFileName(SelectedOemVersion);

                var batFile = Path.Combine(@"\\fileserver.example\Groups\g08018\На диск\MakeDistrib", $"{oemVersion}.bat");

                // Positional order the script receives: drive letter, options, profile, special
                // docs, projects root, first project, second project.
                var arguments = $"{usb} {addToName} {arg1} {arg2} \"{projects}\" \"{arg3}\" \"{arg4}\"";

                if (!File.Exists(batFile))
                {
                    MessageBox.Show($"File {batFile} not found");
                    return;
                }

                // The batch file runs through the default shell association with these arguments.
                var process = new Process {StartInfo = {FileName = batFile, Arguments = arguments}};

                // The NIST log entry is written before the build runs, so it is recorded even if
                // the script later fails.
                if (IsNist)
                    SaveNistInfo();

                // In test mode the exact script path and arguments are shown, and answering No
                // stops before anything runs.
                if (NavigatorHelper.Instance.IsTestMode)
                {
                    var question =
                        MessageBox.Show($"{batFile}\n\n{arguments}\n\nПродолжить выполнение?",
                        @"Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    if (question == MessageBoxResult.No)
                        return;
                }

                process.Start();
                // Blocks this worker thread until the script exits, so the files below are written
                // after the build.
                process.WaitForExit();

                // The order number is written to the drive root after the build.
                var fileData= "Order: " + Order;

                File.WriteAllText($"{usb}:\\order.txt", fileData, Encoding.UTF8);

                // The addons build also gets a fixed language list.
                if(IsAddons)
                    File.WriteAllText($"{usb}:\\analytic3\\languages.txt", "rus,eng,chn", Encoding.UTF8);

                MessageBox.Show("Дистрибутив создан");
            }
            catch (Exception exception)
            {
                StaticLog.LogError(exception.Message);
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Searches every Version.txt under the source's soft folder and takes the first one whose
        /// directory path contains the key. It returns a one-line Russian label with that version,
        /// or an empty string for an unknown key, no match, or an error. SourcePath must already be
        /// set by CreateDistribClick.
        /// </summary>
        private string GetSoftwareInfo(string key)
        {
            try
            {
                var info = string.Empty;

                var folders = Directory.GetFiles(Path.Combine(SourcePath, "soft"), "Version.txt", SearchOption.AllDirectories);
                var folder = folders.FirstOrDefault(f => Path.GetDirectoryName(f).Contains(key));
                if (folder == null)
                    return "";

                var version = File.ReadAllText(folder);

                switch (key)
                {
                    case "hplc":
                        info = $"Конфигуратор ВЭЖХ v{version}\n";
                        break;
                    case "gas_ml":
                        info = $"Taldavel Газ (английская версия) v{version}\n";
                        break;
                    case "gas":
                        info = $"Taldavel Газ v{version}\n";
                        break;
                    case "lqgas":
                        info = $"Taldavel Сжиженный газ v{version}\n";
                        break;
                    case "dha":
                        info = $"Taldavel DHA v{version}\n";
                        break;
                    case "distillation":
                        info = $"Taldavel Дистилляция v{version}\n";
                        break;
                    case "energetic":
                        info = $"Taldavel Энергетик v{version}\n";
                        break;
                }

                return info;
            }
            catch(Exception exception)
            {
                MessageBox.Show(exception.Message);
                return "";
            }
        }

        /// <summary>
        /// Reads the version string that the drive's setup.bat writes to the registry. The regex
        /// captures the text between "/d" and "/f" in a "Version /t REG_SZ" command, and an empty
        /// string is returned when either the file or the match is missing.
        /// </summary>
        private string GetBuildInfo(string usb)
        {
            var pathBat = $@"{usb}:\analytic3\setup\setup.bat";

            if (!File.Exists(pathBat))
                return "";

            var batContent = File.ReadAllText(pathBat);
            var regex = new Regex(@"Version \/t REG_SZ \/d (.*?) \/f");
            var match = regex.Match(batContent);

            if (!match.Success)
                return "";

            return match.Groups[1].Value;
        }

        /// <summary>
        /// Appends a tab-separated line of timestamp, account name and order to the shared NIST log
        /// by reading the whole file and rewriting it. A missing file starts empty. A null
        /// SelectedAccount throws, and CreateDistrib catches that.
        /// </summary>
        private void SaveNistInfo() 
        {
            var content = File.Exists(@"\\fileserver.example\V1\g08123\DataBase\nist.txt") ? File.ReadAllText(@"\\fileserver.example\V1\g08123\DataBase\nist.txt") : "";
            content += $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}\t{SelectedAccount.Name}\t{Order}{Environment.NewLine}";
            File.WriteAllText(@"\\fileserver.example\V1\g08123\DataBase\nist.txt", content);
        }

        /// <summary>
        /// Requires a project, a task type, a subject and a description. The issue is created in
        /// Redmine as the selected account's login, with the small uploads attached and the paths
        /// of large files appended to the description. On success the form is cleared and the
        /// project page opens. Failures, including having no account selected, are only logged.
        /// </summary>
        private void CreateTask(object sender, RoutedEventArgs e)
        {
            var redmineUrl = $"{RedmineHost}/";

            try
            {
                if (SelectedRedmineProject == null || SelectedTaskType == null || string.IsNullOrEmpty(TaskSubject) || string.IsNullOrEmpty(TaskDescription))
                {
                    MessageBox.Show("Все поля должны быть заполнены");
                    return;
                }

                // Maps the task type to Redmine tracker ids: 1 for "Баг" and 2 for any other type.
                var trackerId = SelectedTaskType == "Баг" ? 1 : 2; // баг, новая фича

                // The note is appended to the bound TaskDescription itself, so the text field
                // shows it too.
                if (!string.IsNullOrEmpty(_attachesExternal))
                    TaskDescription += $"\n\nФайлы к задаче: {_attachesExternal}";

                var issue = new Issue
                {
                    Project = IdentifiableName.Create<IdentifiableName>(Convert.ToInt32(SelectedRedmineProject.Id)),
                    Subject = TaskSubject,
                    Tracker = IdentifiableName.Create<IdentifiableName>(trackerId),
                    Description = TaskDescription
                };

                // Tokens come from earlier uploads in AttacheFile; they are assigned only when at
                // least one file was uploaded.
                if (_attachments.Count > 0)
                    issue.Uploads = _attachments;

                // Impersonation makes Redmine record the issue as created by this login rather
                // than by the manager's own credentials.
                _redmineManager.ImpersonateUser = SelectedAccount.Login;

                _redmineManager.CreateObject(issue);
                // Built only after CreateObject succeeds, so a failed request never opens the
                // project page.
                redmineUrl += $"projects/{SelectedRedmineProject.Identifier}";

                // The cleared form means a second click cannot file the same issue twice.
                TaskSubject = "";
                TaskDescription = "";
                Attaches = "";
                _attachesExternal = "";
                _attachments.Clear();

                MessageBox.Show("Задача создана");
                Process.Start(redmineUrl);

            }
            catch (Exception exception)
            {
                StaticLog.LogError(exception.Message);
            }
        }

        /// <summary>
        /// Assigned once in the constructor and shared by uploads and issue creation.
        /// </summary>
        private readonly RedmineManager _redmineManager;

        /// <summary>
        /// Holds share folder paths for files too large to upload, which CreateTask appends to the
        /// issue description.
        /// </summary>
        private string _attachesExternal;

        /// <summary>
        /// Requires a subject, because the subject names the share folder the files are copied
        /// into. Each chosen file is copied there. Files over 4.99 MB are listed only by the folder
        /// path, while smaller ones are uploaded to Redmine now and their tokens kept until
        /// CreateTask.
        /// </summary>
        private void AttacheFile(object sender, RoutedEventArgs e)
        {
            var name = TaskSubject;
            if (string.IsNullOrEmpty(name))
            {
                MessageBox.Show(IsTask ? "Задайте заголовок задачи" : "Задайте номер прибора");
                return;
            }

            var dialog = new System.Windows.Forms.OpenFileDialog { Multiselect = true };
            var result = dialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
                return;
            var files = dialog.FileNames;

            Attaches = "";
            var invalidChars = Path.GetInvalidFileNameChars();

            // Strips characters not allowed in file names. For example, the subject "Crash: log?"
            // becomes "Crash log".
            name = invalidChars.Aggregate(name, (current, invalidChar) => current.Replace(invalidChar.ToString(), ""));
            name = IsTask ? 
                Path.Combine(@"\\fileserver.example\V1\g08123\Файлы к задачам\", name) :
                Path.Combine(@"\\fileserver.example\V1\g08123\Файлы из командировок\", name);
            // Creates the folder, or does nothing if it already exists, before any copy.
            Directory.CreateDirectory(name);

            foreach (var file in files)
            {
                var filename = Path.GetFileName(file);

                // Every file is copied to the share whatever its size, so the share always holds
                // the full set.
                NavigatorHelper.FileCopySafety(file, Path.Combine(name, filename));

                var fileInfo = new FileInfo(file);

                // Size in megabytes. For example, a 6,000,000-byte file gives about 5.72, which
                // exceeds the limit and is not uploaded, while a 3 MB file is uploaded.
                if (fileInfo.Length / 1024.0 / 1024.0 > 4.99)
                {
                    Attaches += name + "\n";
                    if (string.IsNullOrEmpty(_attachesExternal))
                        _attachesExternal += name + "\n";
                }
                else
                {
                    // The whole file is read into memory and uploaded right away; Redmine returns
                    // a token that only becomes an attachment when the issue is created.
                    var upload = _redmineManager.UploadFile(File.ReadAllBytes(file));
                    upload.FileName = filename;
                    Attaches += filename + "\n";
                    _attachments.Add(upload);
                }
            }
        }

        /// <summary>
        /// Resets both attachment forms and drops the pending upload tokens, so CreateTask will
        /// attach nothing.
        /// </summary>
        private void ClearAttaches(object sender, RoutedEventArgs e)
        {
            Attaches = "";
            _attachesExternal = "";
            _attachments.Clear();
        }

        /// <summary>
        /// Lets the user rescan removable drives after plugging one in.
        /// </summary>
        private void UpdateUsbList(object sender, MouseButtonEventArgs e)
        {
            SetUsbList();
        }

        #region От Новой модели

        /// <summary>
        /// Copies the text into Order on every key, which recomputes ActivationId. Pressing Return
        /// also opens a menu of orders whose number contains the typed text.
        /// </summary>
        private void OrderKeyDown(object sender, KeyEventArgs e)
        {
            var text = (TextBox)sender;
            if (text == null)
                return;
            
            // The Order setter already calls SetActivationId, so the id updates even before the
            // lookup below.
            Order = text.Text;

            var so = Orders.FirstOrDefault(o => o.OrderNumber == Order);
            if (so != null)
                SetActivationId(Order);

            if (e.Key != Key.Return)
                return;

            OpenOrdersMenu(text.Text);
        }

        /// <summary>
        /// Builds a context menu of matching orders sorted by OrderChartExt, showing the chart and
        /// product name beside each number. Clicking an item sets Order to that number. No matches
        /// means no menu.
        /// </summary>
        private void OpenOrdersMenu(string filter)
        {
            // Matching is a case-sensitive substring test, so an empty filter lists every order.
            var orders = Orders.Where(o => o.OrderNumber.Contains(filter)).ToArray();

            if (orders.Length < 1)
                return;

            var contextMenu = new ContextMenu();
            foreach (var order in orders.OrderBy(o => o.OrderChartExt))
            {
                var gesture = $"{order.OrderChartExt}\t{order.ProductName}";
                var menu = new MenuItem {Header = order.OrderNumber, InputGestureText = gesture};
                menu.Click += (sender, args) =>
                {
                    var item = (MenuItem) sender;
                    if (item == null)
                        return;

                    // ReSharper disable once PossibleNullReferenceException
                    Order = (string) item.Header;
                };
                contextMenu.Items.Add(menu);
            }
            contextMenu.IsOpen = true;
        }

        private void SetActivationId(string orderNumber)
        {
            if (string.IsNullOrEmpty(orderNumber))
                return;
            
            var so = Orders.FirstOrDefault(o => o.OrderNumber == orderNumber);
            if (so == null)
            {
                ActivationId = "";
                return;
            }
            // Joins the order's OrderId and OrderChartId. For example, OrderId 123 with
            // OrderChartId 4 gives "123_4".
            ActivationId = $"{so.OrderId}_{so.OrderChartId}";
        }

        /// <summary>
        /// Prints the activation password in large centered text inside a 500-unit-high box with
        /// top and bottom rules.
        /// </summary>
        private void ActivationIdPrint(object sender, RoutedEventArgs e)
        {
            var panel = new Grid();
            var border = new Border
            {
                BorderThickness = new Thickness(0, 1, 0, 1),
                BorderBrush = new SolidColorBrush(Colors.Gray),
                Height = 500,
                VerticalAlignment = VerticalAlignment.Top
            };
            var text = new TextBlock
            {
                Text = $"Password:\n{ActivationId}",
                TextAlignment = TextAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 40
            };
            panel.Children.Add(border);
            border.Child = text;

            var printDialog = new PrintDialog();
            // ShowDialog returns a nullable bool, so the comparison with true also treats a closed
            // dialog as cancel.
            if (printDialog.ShowDialog() == true)
                printDialog.PrintVisual(panel, "printing as visual");
        }

        /// <summary>
        /// Watches only Software.xml in the orders folder. The watcher is a local, so no reference
        /// to it is kept on the page.
        /// </summary>
        private void WatchOrders()
        {
            var watcher = new FileSystemWatcher
            {
                Path = OrdersPath,
                NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite
                               | NotifyFilters.FileName | NotifyFilters.DirectoryName,
                Filter = "Software.xml",
                EnableRaisingEvents = true
            };
            // Creation and changes trigger a reload.
            watcher.Changed += OnChanged;
            watcher.Created += OnChanged;
            // Deletion and renaming are routed to OnDeleted, whose body is empty, so they keep the
            // current orders.
            watcher.Deleted += OnDeleted;
            watcher.Renamed += OnDeleted;
        }

        /// <summary>
        /// Runs on the watcher's thread, sleeping one second before re-reading the file.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            Thread.Sleep(1000);
            ReadOrders();
        }

        private void OnDeleted(object source, FileSystemEventArgs e)
        {
        }

        /// <summary>
        /// Reads Software.xml and, when it uses the dataroot layout, renames its element names to
        /// the names the serializer expects before deserializing into Orders. A missing file leaves
        /// Orders unchanged. Errors are shown in a message box.
        /// </summary>
        private void ReadOrders()
        {
            try
            {
                var pathSoftwareXml = Path.Combine(OrdersPath, "Software.xml");
                if (!File.Exists(pathSoftwareXml))
                    return;

                var content = File.ReadAllText(pathSoftwareXml);
                // The dataroot layout has Russian element names and root attributes; other files
                // are assumed to be in serializer form already.
                if (content.Contains("dataroot"))
                {
                    // Drops every attribute from the root tag so only the bare element name
                    // remains to be renamed.
                    content = Regex.Replace(content, "<dataroot .*?>", "<dataroot>");
                    // These are plain text replacements across the whole content, tags and values
                    // alike, applied in the order written.
                    content = content.Replace("dataroot", "ArrayOfSoftwareOrder")
                        .Replace("СпецРасчет_Local", "SoftwareOrder")
                        .Replace("КодДог", "OrderId")
                        .Replace("НомДог", "OrderNumber")
                        .Replace("Дог_СКЗ", "OrderChartExt")
                        .Replace("НомСКЗ", "OrderChartId")
                        .Replace("КодИзделия", "ProductId")
                        .Replace("Наимен", "ProductName")
                        .Replace("Кол", "Amount")
                        .Replace("ДатаИзм", "ChangeDate")
                        .Replace("ПроцОпл", "Payment");
                }

                // Assigning Orders raises its change notification, so bound views refresh after
                // every reload.
                Orders = Serializer.DeserializeFromString<ObservableCollection<SoftwareOrder>>(content);

            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, @"", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        #endregion

        #region Property changed

        /// <summary>
        /// The event that is fired when any child property changes its value
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Call this to fire the <see cref="PropertyChanged"/> event
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means a subscriber that detaches between the
            // null check and the call cannot cause a null invocation.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
