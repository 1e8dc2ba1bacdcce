/*
 * Drives the start page: most click handlers either launch an external program with Process.Start
 * or NavigatorHelper.StartInWorkingDir, or navigate the host to a page cached in a static
 * NavigatorHelper property, creating it on first use. The constructor starts a background update
 * check, sets up file watchers that rebuild the connection list after a one-second quiet period,
 * fills Infos with version, folder-size and free-space rows, and shows an update warning when
 * outdated modules are found. Menus are built on demand and keep their target path or arguments in
 * each MenuItem's Tag, which shared click handlers read back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Navigation;
using Browser.Helpers;
using Welnovel.Account;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.GLPLibrary;
using Welnovel.Logger;
using Binding = System.Windows.Data.Binding;
using BindingMode = System.Windows.Data.BindingMode;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Path = System.IO.Path;

namespace Browser
{
    [Localizable(false)]
    public partial class PageStart : INotifyPropertyChanged
    {
        /// <summary>
        /// Threshold compared with GetVersionInt results: IsNeedCheckCompatibility needs an
        /// installed analytic executable at or above it, and CheckCompatibility lists flagged
        /// modules below it.
        /// </summary>
        private const int ControlVersion = 180829;
        /// <summary>
        /// Backing field for IsLicensesChecked; its setter raises PropertyChanged so bindings
        /// refresh.
        /// </summary>
        private bool _isLicensesChecked;

        /// <summary>
        /// Address of a plain text file whose whole body is compared with
        /// NavigatorHelper.BuildVersion in CheckUpdateOnDoWork.
        /// </summary>
        private static readonly string DownloadPage = "https://updates.example/download/a3/analytic31-build-info.txt";
        /// <summary>
        /// Debounce timer shared by OnChanged and its own callback; it is read, created and cleared
        /// only inside lock (this), and is null whenever no rebuild is pending.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Tab names matched by the switch in ToAuditPage to choose which PageAudit tab is
        /// selected.
        /// </summary>
        private const string TabAuditTrail = "TabAuditTrail";
        private const string TabWatchedFiles = "TabWatchedFiles";
        private const string TabVersions = "TabVersions";

        /// <summary>
        /// Главная страница навигатора
        /// </summary>
        public PageStart()
        {
            // CheckUpdate only starts background work, so the constructor does not wait for the
            // network. InitializeComponent must run before CheckCompatibility, which writes to
            // MessageUpdateRequiredList, and Infos must exist before SetInfos appends to it.
            CheckUpdate();
            InitializeComponent();
            WatchProfile();
            Infos = new List<Info>();
            SetInfos();
            CheckCompatibility();
        }

        /// <summary>
        /// True only when both the PathAnalytic30 and PathAnalytic31 executables exist; it is
        /// evaluated on every read, so it reflects the disk at that moment rather than at page
        /// creation.
        /// </summary>
        public bool TwoAnalytics
        {
            get { return File.Exists(NavigatorHelper.PathAnalytic30) && File.Exists(NavigatorHelper.PathAnalytic31); }
        }

        /// <summary>
        /// Refers to the collection held by NavigatorHelper.Instance.Versions; SetInfos,
        /// CheckCompatibility and IsNeedCheckCompatibility all read it.
        /// </summary>
        private readonly ObservableCollection<Version> _versions = NavigatorHelper.Instance.Versions;
        public List<Info> Infos { get; set; }

        public bool IsLicensesChecked
        {
            get { return _isLicensesChecked; }
            set
            {
                _isLicensesChecked = value;
                OnPropertyChanged("IsLicensesChecked");
            }
        }

        /// <summary>
        /// Both this and IsDetailedDiagnosticEnabled require the "rus" language setting and the
        /// tool's executable on disk; any other language hides them even when the tool is
        /// installed.
        /// </summary>
        public bool IsUnitTransformerEnabled
        {
            get { return NavigatorHelper.Lang == "rus" && File.Exists(NavigatorHelper.PathUnitConverter); }
        }

        public bool IsDetailedDiagnosticEnabled
        {
            get { return NavigatorHelper.Lang == "rus" && File.Exists(NavigatorHelper.PathLogConverter); }
        }

        private void CheckUpdate()
        {
            // Returns without any network request when the resource title contains either of these
            // two strings, so this check never makes Update visible for those titles.
            if (Properties.Resources.ApplicationTitle.Contains("Lorrizo") || Properties.Resources.ApplicationTitle.Contains("Welnovel"))
            {
                return;
            }

            // The request runs on a BackgroundWorker so the constructor is not blocked;
            // RunWorkerCompleted is raised back on the synchronization context that started it,
            // which lets CheckUpdateCompleted touch the Update control.
            var worker = new BackgroundWorker();
            worker.RunWorkerCompleted += CheckUpdateCompleted;
            worker.DoWork += CheckUpdateOnDoWork;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Sets e.Result to the download address only when the server text differs from the local
        /// build string; an equal text, a null stream or any exception leaves e.Result null, so
        /// failures behave like "no update".
        /// </summary>
        private static void CheckUpdateOnDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var url = DownloadPage;
                using (var r = WebRequest.Create(url).GetResponse())
                using (var rs = r.GetResponseStream())
                {
                    if (rs == null)
                    {
                        return;
                    }

                    using (var sr = new StreamReader(rs))
                    {
                        // No trimming is done, so the downloaded text must match the build string
                        // character for character, including any trailing newline, to count as
                        // equal.
                        var version = sr.ReadToEnd();
                        var buildVersion = NavigatorHelper.BuildVersion;
                        if (version != buildVersion)
                        {
                            e.Result = url;
                            return;
                        }
                        e.Result = null;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only a non-null result, meaning a differing version, makes the Update element visible;
        /// it is never hidden again here.
        /// </summary>
        private void CheckUpdateCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result == null)
            {
                return;
            }

            Update.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Sets up two watchers: one on the *.profile files of the panel data folder and, only when
        /// the PathPanel14 executable exists, one on *Panels.Parameters.xml in the settings Panels
        /// folder. Both route every change, creation, deletion and rename to OnChanged. Each try
        /// block logs and continues on failure, such as a missing folder, so one failure does not
        /// stop the other watcher or the constructor.
        /// </summary>
        private void WatchProfile()
        {
            try
            {
                var watcher = new FileSystemWatcher
                {
                    Path = Path.Combine(NavigatorHelper.PathDataPanel20, "Profiles"),
                    NotifyFilter = NotifyFilters.LastWrite
                                   | NotifyFilters.FileName | NotifyFilters.DirectoryName
                                   | NotifyFilters.LastAccess,
                    Filter = "*.profile"
                };
                watcher.Changed += OnChanged;
                watcher.Created += OnChanged;
                watcher.Deleted += OnChanged;
                watcher.Renamed += OnChanged;
                // Events are raised only after this is set, and they arrive on thread-pool
                // threads, which is why OnChanged locks and marshals to the dispatcher.
                watcher.EnableRaisingEvents = true;
            }
            catch
            {
                StaticLog.LogError("PageStart | WatchProfile_PM3_PM2");
            }

            if (!File.Exists(NavigatorHelper.PathPanel14))
            {
                return;
            }
            
            try
            {
                var watcher = new FileSystemWatcher
                {
                    Path = Path.Combine(NavigatorHelper.PathDataSettings, "Panels"),
                    NotifyFilter = NotifyFilters.LastWrite
                                   | NotifyFilters.FileName | NotifyFilters.DirectoryName
                                   | NotifyFilters.LastAccess,
                    Filter = "*Panels.Parameters.xml"
                };
                watcher.Changed += OnChanged;
                watcher.Created += OnChanged;
                watcher.Deleted += OnChanged;
                watcher.Renamed += OnChanged;
                watcher.EnableRaisingEvents = true;
            }
            catch
            {
                StaticLog.LogError("PageStart | WatchProfile_PM1");
            }
        }

        /// <summary>
        /// Coalesces bursts of file events into one connection rebuild. The first event creates a
        /// timer, and every event pushes its single due time to 1000 ms from now with a period of
        /// 0, so it fires once. For example, five events within 300 ms lead to one
        /// CreateConnections call about one second after the last of them.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            lock (this)
            {
                if (_timer == null)
                {
                    _timer = new Timer(s =>
                    {
                        lock (this)
                        {
                            // The timer is disposed and cleared under the same lock before the
                            // rebuild, so an event arriving during CreateConnections starts a
                            // fresh timer instead of rescheduling the one being disposed.
                            _timer.Dispose();
                            _timer = null;
                        }
                        // Dispatcher.Invoke runs CreateConnections on the UI thread and blocks
                        // this timer thread until it finishes.
                        Dispatcher.Invoke(new Action(Helpers.Connections.Instance.CreateConnections));
                    });
                }
                // Called while the lock is still held, so the callback cannot clear _timer between
                // the null check above and this call.
                _timer.Change(1000, 0);
            }
        }

        /// <summary>
        /// Fills topItem with an open-folder entry followed by one submenu per name prefix of the
        /// log files in pathRxFiles, and returns the same topItem. Files are grouped by the text
        /// before the first space; the text after it becomes the item header with dashes turned
        /// into colons. For example "Pump 12-30-45.rx" of 3,145,728 bytes becomes item "12:30:45"
        /// showing "3 Mb" under submenu "Pump".
        /// </summary>
        private MenuItem GetBinaryLogsMenu(MenuItem topItem, string panelType, string pathRxFiles)
        {
            var binaryLogItem = new MenuItem
            {
                Header = Properties.Resources.StartOpenBinaryLogFolder,
                Icon = NavigatorHelper.GetIcon("IconFolder"),
                Tag = Path.GetDirectoryName(Path.Combine(pathRxFiles, "Binary") )
        };
            binaryLogItem.Click += ItemFolderOnClick;
            topItem.Items.Add(binaryLogItem);

            // Only the top level of the folder is listed; the order GetFiles returns decides the
            // order of submenus and items.
            var files = Directory.GetFiles(pathRxFiles, @"*.*", SearchOption.TopDirectoryOnly);
            foreach (var file in files)
            {
                // Files whose full path contains ".chrx" or ".tx" are skipped, which keeps the
                // ".chrx" files that RunLogConversion opens out of this menu.
                if (file.Contains(".chrx") || file.Contains(".tx"))
                {
                    continue;
                }
                var fileName = Path.GetFileNameWithoutExtension(file);
                var name = fileName.Split(' ');
                // Names without a space cannot be split into a prefix and a channel part, so they
                // are left out.
                if (name.Length < 2)
                {
                    continue;
                }
                var fileInfo = new FileInfo(file);

                var pfName = name[0];
                // Only name[1] is used, so anything after a second space does not appear in the
                // header.
                var pfChannelName = name[1].Replace("-", ":");
                var sizeInMb = Math.Round(fileInfo.Length / 1048576.0, 1);

                // The icon is chosen by a substring test on the whole path.
                var icon = file.Contains("rxmsd") ? NavigatorHelper.GetIcon("IconFile.rxmsd") : NavigatorHelper.GetIcon("IconFile.rx");
                var currentItem = new MenuItem
                {
                    Header = pfChannelName,
                    InputGestureText = string.Format("{0} Mb", sizeInMb),
                    Icon = icon,
                    Tag = string.Format("Path=\"{0}\" PluginId={1} /MultilineOut", file, panelType)
                };
                currentItem.Click += ItemLogOnClick;
                var isExists = false;
                // Looks for an existing submenu whose header equals the prefix; the folder entry
                // added above is compared too, since it is the first child.
                foreach (MenuItem item in topItem.Items)
                {
                    if (item.Header.ToString() != pfName)
                    {
                        continue;
                    }
                    item.Items.Add(currentItem);
                    isExists = true;
                    break;
                }
                if (isExists)
                {
                    continue;
                }
                var topItemName = new MenuItem { Header = pfName };
                topItemName.Items.Add(currentItem);
                topItem.Items.Add(topItemName);
            }
            return topItem;
        }

        private static void ItemFolderOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            Process.Start(((MenuItem)sender).Tag.ToString());
        }

        private void ItemLogOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // The conversion starts only after the user answers Yes in the confirmation dialog.
            var value = ((MenuItem)sender).Tag.ToString();
            var isOk = MessageBox.Show(Properties.Resources.MessageDiagnosticLogConversion, "", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (isOk != MessageBoxResult.Yes)
            {
                return;
            }
            RunLogConversion(value);
        }

        /// <summary>
        /// Runs the log converter with the Tag arguments and shows each output in
        /// LogConversionProgress. DiagnosticDetail stays disabled until an output containing "100"
        /// arrives; then the progress text is hidden and, after a one-second pause, the button is
        /// enabled again and the converted file is opened.
        /// </summary>
        private void RunLogConversion(string arguments)
        {
            LogConversionProgress.Text = string.Empty;
            LogConversionProgress.Visibility = Visibility.Visible;
            var converter = NavigatorHelper.PathLogConverter;

            DiagnosticDetail.IsEnabled = false;

            // Each output is passed through App.Current.Dispatcher.Invoke, so the text block and
            // the button are touched only on the UI thread.
            ProcessExecutor.Start(converter, arguments, output => App.Current.Dispatcher.Invoke(new Action(() =>
                {
                    LogConversionProgress.Text = string.Format(Properties.Resources.StartDiagnosticDetailProgress, output);
                    // The completion test is a substring test: any output containing "100" ends
                    // the progress display.
                    if (!output.Contains("100"))
                    {
                        return;
                    }

                    // Strips the arguments back to the file path: 'Path="D:\L\a.rx" PluginId=PM3
                    // /MultilineOut' becomes 'D:\L\a.rx', and ".chrx" is appended to it to name
                    // the file to open.
                    var path = Regex.Replace(arguments, @"Path=""(.*?)"" PluginId.*", "$1", RegexOptions.IgnoreCase);

                    LogConversionProgress.Visibility =  Visibility.Collapsed;
                    
                    try
                    {
                        // The sleep runs inside the dispatcher call, so the UI thread pauses for
                        // one second; the button is enabled before Process.Start, so it stays
                        // enabled even when opening the file fails.
                        Thread.Sleep(1000);
                        DiagnosticDetail.IsEnabled = true;
                        Process.Start(path + ".chrx");
                    }
                    catch
                    {
                    }
                })));
        }

        /// <summary>
        /// Reuses one PageManuals instance stored in NavigatorHelper.Manuals; the constructor path
        /// matters only when it is first created, and OpenDocument is called on every visit so the
        /// page shows the requested path. Nothing happens when the page has no navigation host.
        /// </summary>
        private void ToManualPage(string path)
        {
            if (NavigationService == null)
            {
                return;
            }
            if (NavigatorHelper.Manuals == null)
            {
                NavigatorHelper.Manuals = new PageManuals(path);
            }
            NavigationService.Navigate(NavigatorHelper.Manuals);
            NavigatorHelper.Manuals.OpenDocument(path);
        }

        public void ToBrowserPage(string path)
        {
            if (NavigationService == null)
            {
                return;
            }
            // Accepts any string containing "http" or naming an existing file; the Uri constructor
            // with UriKind.Absolute then needs an absolute path or URL.
            if (!path.Contains("http") && !File.Exists(path))
            {
                return;
            }
            if (NavigatorHelper.WebBrowser == null)
            {
                NavigatorHelper.WebBrowser = new PageWebBrowser();
            }
            // The shared PageWebBrowser is reused, so this replaces whatever that page was showing
            // before.
            NavigatorHelper.WebBrowser.WBrowser.Url = new Uri(path, UriKind.Absolute);
            NavigationService.Navigate(NavigatorHelper.WebBrowser);
        }

        private void StartDocsFaq(object sender, RoutedEventArgs e)
        {
            ToManualPage(NavigatorHelper.PathFaq);
        }

        private void StartDocsSoftware(object sender, RoutedEventArgs e)
        {
            // The document key "analytic" is resolved to a file path by
            // NavigatorHelper.GetDocPath.
            var path = NavigatorHelper.GetDocPath("analytic");
            ToManualPage(path);
        }

        /// <summary>
        /// Library and video views share one PageLessons instance; IsLibraryVisible is set before
        /// each navigation to pick which content it shows.
        /// </summary>
        private void ToLibraryPage(object sender, RoutedEventArgs e)
        {
            if (NavigationService == null)
            {
                return;
            }
            if (NavigatorHelper.Lessons == null)
            {
                NavigatorHelper.Lessons = new PageLessons();
            }
            NavigatorHelper.Lessons.IsLibraryVisible = true;
            NavigationService.Navigate(NavigatorHelper.Lessons);
        }

        private void ToVideoPage(object sender, RoutedEventArgs e)
        {
            if (NavigationService == null)
            {
                return;
            }
            if (NavigatorHelper.Lessons == null)
            {
                NavigatorHelper.Lessons = new PageLessons();
            }
            NavigatorHelper.Lessons.IsLibraryVisible = false;
            NavigationService.Navigate(NavigatorHelper.Lessons);
        }
        
        private void StartGcTroubleshooting(object sender, RoutedEventArgs e)
        {
            // Path.Combine with a single part returns that part, so path equals
            // PathGcTroubleshooting.
            var path = Path.Combine(
                NavigatorHelper.PathGcTroubleshooting
                );

            if (!File.Exists(path))
            {
                return;
            }

            // The file is shown in the embedded browser only when HTML5 is supported and a
            // navigation host exists; otherwise the shell opens it with its default program.
            if (NavigatorHelper.IsHtml5Supported && NavigationService != null)
            {
                if (NavigatorHelper.WebBrowser == null)
                {
                    NavigatorHelper.WebBrowser = new PageWebBrowser();
                }
                NavigatorHelper.WebBrowser.WBrowser.Url = new Uri(path, UriKind.Absolute);
                NavigationService.Navigate(NavigatorHelper.WebBrowser);
                return;
            }

            Process.Start(path);
        }

        /// <summary>
        /// Returns the first address DNS lists for this host name, formatted by the StartEmulatorIp
        /// resource; an empty list falls back to the loopback text.
        /// </summary>
        private static string GetComputerIp()
        {
            var addressList = Dns.GetHostByName(Dns.GetHostName()).AddressList;
            return addressList == null || addressList.Length < 1
                ? "IP: 127.0.0.1"
                : string.Format(Properties.Resources.StartEmulatorIp, addressList[0]);
        }

        private void ToConnectionSettingsPage(object sender, RoutedEventArgs e)
        {
            if (NavigationService == null)
            {
                return;
            }
            if (NavigatorHelper.Connection == null)
            {
                NavigatorHelper.Connection = new PageConnection();
            }
            NavigationService.Navigate(NavigatorHelper.Connection);
        }

        private void StartHplcConfigurator(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathHplc);
        }

        private void StartContropPanel(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathPanel20);
        }

        /// <summary>
        /// Search and settings use the same panel executable as StartContropPanel, differing only
        /// in the /search or /settings argument.
        /// </summary>
        private void StartInstrumentSearch(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathPanel20, "/search");
        }

        private void StartInstrumentSettings(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathPanel20, "/settings");
        }
        
        private void StartControlPanelPm1(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathPanel14);
        }

        private void StartMsTuner(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathMsTuner);
        }

        private void StartPyrolyzer(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathPyrolyzer);
        }

        private void StartUpsMonitor(object sender, RoutedEventArgs e)
        {
            // Opens a client connection, asks the monitor to show its window and closes it again;
            // the using block then disposes the client.
            using (var upsMonitorClient = new UpsMonitorClient())
            {
                upsMonitorClient.Open();
                upsMonitorClient.ShowMainWindow();
                upsMonitorClient.Close();
            }
        }

        /// <summary>
        /// Builds a menu from the emulator configuration folder for the current language,
        /// GcEmulator\vcc\&lt;Lang&gt; under the settings folder; if that folder is missing no menu
        /// appears. The first item stops the emulator through its "/Close" tag, and the items added
        /// by CreateMenuItemsDirs share StartEmulator as their click handler.
        /// </summary>
        private void ShowEmulatorMenu(object sender, RoutedEventArgs e)
        {
            var emulatorPath = Path.Combine(NavigatorHelper.PathDataSettings, @"GcEmulator\vcc", NavigatorHelper.Lang);
            if (!Directory.Exists(emulatorPath))
            {
                return;
            }
            var contextMenu = new ContextMenu();
            var menuStopEmulator = new MenuItem
            {
                Header = Properties.Resources.StartEmulatorDisconnect,
                Icon = NavigatorHelper.GetIcon("IconEmulatorStop"),
                Tag = "/Close"
            };
            menuStopEmulator.Click += StartEmulator;
            contextMenu.Items.Add(menuStopEmulator);
            contextMenu.Items.Add(new Separator());
            NavigatorHelper.CreateMenuItemsDirs(contextMenu, emulatorPath, StartEmulator);
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Handles both kinds of emulator items by their Tag: a tag containing "/Close" hides the
        /// status and runs the emulator with /Close; any other tag is passed as
        /// Config="&lt;tag&gt;", and its file name without extension is shown as the running
        /// instrument next to this computer's address from GetComputerIp.
        /// </summary>
        private void StartEmulator(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            if (menu == null)
            {
                return;
            }
            var tag = menu.Tag.ToString();

            if (tag.Contains("/Close"))
            {
                EmulatorStatus.Visibility = Visibility.Collapsed;
                Process.Start(Path.Combine(NavigatorHelper.PathAppWelnovel, "GCEmulator 1.0\\GcEmulator.exe"), "/Close");
                return;
            }
            var instrument = Path.GetFileNameWithoutExtension(tag);
            EmulatorStatus.Visibility = Visibility.Visible;
            EmulatorStatus.Text = Properties.Resources.StartEmulatorStatus + instrument;

            EmulatorIp.Text = GetComputerIp();
            Process.Start(Path.Combine(NavigatorHelper.PathAppWelnovel, "GCEmulator 1.0\\GcEmulator.exe"), "Config=\"" + tag + "\"");
        }

        private void StartEmulatorUi(object sender, MouseButtonEventArgs e)
        {
            Process.Start(Path.Combine(NavigatorHelper.PathAppWelnovel, "GCEmulator 1.0\\GcEmulator.exe"));
        }

        /// <summary>
        /// Starts the program for a connection button from its Tag. Rules apply in order: a Tag
        /// containing "/ID" switches to the PM1 panel executable, a right click on such a button
        /// drops all arguments, and a Tag containing "extension=" switches to PathAnalytic31,
        /// overriding the PM1 choice. A connection listed in EngConnections gets " /eng" appended
        /// last. Launch errors are logged, not shown.
        /// </summary>
        private void ConnectionClick(object sender, MouseButtonEventArgs e)
        {
            var button = (Button)sender;
            var cmdParam = button.Tag.ToString();

            var panel = NavigatorHelper.PathPanel20;

            // Matches by StartParam against the unmodified Tag; null when no connection has that
            // value, which skips the /eng rule below.
            var connection = Helpers.Connections.Instance.ConnectionList.FirstOrDefault(c => c.StartParam == cmdParam);

            // Updated before the early returns, so even an ignored double or right click refreshes
            // it: config changes are allowed when no accounts exist, or when an active account has
            // the EngineeringProfile permission.
            NavigatorHelper.Instance.IsEnableChangeConfig =
                AccountManager.Instance.Accounts.Count == 0 ||
                (AccountManager.Instance.Active != null &&
                 AccountManager.Instance.CheckPermissions(Permissions.EngineeringProfile));

            // Handled is set before the early returns so the event stops here in every case; only
            // a single click is acted upon.
            e.Handled = true;
            if (e.ClickCount > 1)
            {
                return;
            }
            // A right click on a button whose Tag contains "Profile" is ignored by this handler.
            if (e.RightButton == MouseButtonState.Pressed && button.Tag.ToString().Contains("Profile"))
            {
                return;
            }

            var dataStoreSecondary = BrowserSettings.Instance.DataStoreSecondary;
            // When the button's tooltip mentions the secondary data store, that path is passed on,
            // e.g. Tag "A" becomes 'A DataPath="E:\Data2"'.
            if (!string.IsNullOrEmpty(dataStoreSecondary) && button.ToolTip != null && button.ToolTip.ToString().Contains(dataStoreSecondary))
            {
                cmdParam += string.Format(" DataPath=\"{0}\"", dataStoreSecondary);
            }

            if (cmdParam.Contains("/ID"))
            {
                panel = Path.Combine(NavigatorHelper.PathAppWelnovel, @"CrystalPanels\PanelPM1.exe");
            }

            // This tests cmdParam after the DataPath suffix was added, so a right click on an /ID
            // button starts the PM1 panel with no arguments at all.
            if (cmdParam.Contains("/ID") && e.RightButton == MouseButtonState.Pressed)
            {
                cmdParam = string.Empty;
            }

            if (cmdParam.Contains("extension="))
            {
                panel = NavigatorHelper.PathAnalytic31;
            }

            var engConnections = BrowserSettings.Instance.EngConnections ?? string.Empty;
            // EngConnections is the space-separated list kept by StartPanelWithLang; the test is
            // Contains on that whole string.
            cmdParam = connection != null && engConnections.Contains(connection.Name) ? cmdParam + " /eng" : cmdParam;

            try
            {
                Process.Start(panel, cmdParam);
            }
            catch (Exception ex)
            {
                StaticLog.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Keeps BrowserSettings.EngConnections as a list of tags each followed by one space.
        /// Checking adds a tag, e.g. "" becomes "Lab1 " and then "Lab1 Lab2 "; unchecking Lab1
        /// removes "Lab1 ", leaving "Lab2 ". ConnectionClick reads this value when deciding whether
        /// to append /eng.
        /// </summary>
        private void StartPanelWithLang(object sender, RoutedEventArgs routedEventArgs)
        {
            var ctxItem = (MenuItem)sender;
            var isEng = ctxItem.IsChecked;
            var tag = ctxItem.Tag.ToString();
            var value = BrowserSettings.Instance.EngConnections ?? string.Empty;

            if (isEng)
            {
                // The Contains test keeps a tag from being added twice when it is checked again.
                value = !value.Contains(tag) ? value + tag + " " : value;
            }
            else
            {
                value = value.Replace(tag + " ", "");
            }

            BrowserSettings.Instance.EngConnections = value;

        }

        /// <summary>
        /// A null Tag makes Tag?.ToString() null, and concatenation treats it as empty, so the
        /// panel then receives only " /GodMode"; StartConnectionSetting below works the same way
        /// with " /settings".
        /// </summary>
        private void StartControlPanelExpert(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)sender;
            Process.Start(NavigatorHelper.PathPanel20, menu.Tag?.ToString() + " /GodMode");
        }

        private void StartConnectionSetting(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)sender;
            Process.Start(NavigatorHelper.PathPanel20, menu.Tag?.ToString() + " /settings");
        }

        /// <summary>
        /// Deletes the file named by the Tag after confirmation; a null Tag does nothing, only a No
        /// answer cancels, and a failed delete shows an error box instead of throwing.
        /// </summary>
        private void StartDeleteConnection(object sender, RoutedEventArgs e)
        {
            var menu = (MenuItem)sender;
            if (menu.Tag == null)
            {
                return;
            }
            var path = menu.Tag.ToString();
            var isOk = MessageBox.Show(Properties.Resources.MessageDeleteConnection, "", MessageBoxButton.YesNo,
                     MessageBoxImage.Warning);
            if (isOk == MessageBoxResult.No)
            {
                return;
            }
            try
            {
                File.Delete(path);
            }
            catch
            {
                MessageBox.Show(Properties.Resources.MessageDeleteConnectionError);
            }
        }

        private void StartAnalytic30(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathAnalytic30);
        }

        private void StartAnalytic30Expert(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathAnalytic30, "/Exp");
        }

        /// <summary>
        /// With no secondary data store configured, or when its folder is missing, the program
        /// starts directly. Otherwise a two-item menu lets the user pick the primary store or the
        /// secondary one, which is passed as datapath="&lt;folder&gt;". Errors while building the
        /// menu or starting are shown in a message box.
        /// </summary>
        private void StartAnalytic31(object sender, RoutedEventArgs e)
        {
            try
            {
                // The trailing backslash is trimmed because a backslash right before the closing
                // quote would escape that quote under the usual Windows argument parsing, e.g.
                // datapath="E:\Data\" would not end where intended.
                var secondaryDataStore = BrowserSettings.Instance?.DataStoreSecondary?.TrimEnd('\\') ?? "";

                if (string.IsNullOrEmpty(secondaryDataStore) || !Directory.Exists(secondaryDataStore))
                {
                    NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathAnalytic31);
                }
                else
                {
                    var dataStoresMenu = new ContextMenu();

                    var primaryDataStoreItem = new MenuItem
                    {
                        Header = Properties.Resources.StartAnalytic31WithPrimaryDataStore
                    };
                    primaryDataStoreItem.Click += (o, args) =>
                    {
                        NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathAnalytic31);
                    };
                    dataStoresMenu.Items.Add(primaryDataStoreItem);

                    var secondaryDataStoreItem = new MenuItem
                    {
                        Header = Properties.Resources.StartAnalytic31WithSecondaryDataStore
                    };

                    secondaryDataStoreItem.Click += (o, args) =>
                    {
                        Process.Start(NavigatorHelper.PathAnalytic31, "datapath=\"" + secondaryDataStore+ "\"");
                    };
                    dataStoresMenu.Items.Add(secondaryDataStoreItem);

                    dataStoresMenu.IsOpen = true;
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Passes the same datapath argument as the secondary item in StartAnalytic31, without a
        /// menu, and does nothing when the folder is missing; DataStoreSecondary must be non-null
        /// here, since TrimEnd is called on it directly.
        /// </summary>
        private void StartAnalytic31WithSecondaryDataStore(object sender, RoutedEventArgs e)
        {
            var path = BrowserSettings.Instance.DataStoreSecondary.TrimEnd('\\');
            if (!Directory.Exists(path))
            {
                return;
            }
            Process.Start(NavigatorHelper.PathAnalytic31, "datapath=\"" + path + "\"");
        }

        private void StartSpectrum(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathSpectrum);
        }

        private void StartGas(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var localization = (string)button.Tag;
            // Tag "rus" selects PathGas; any other tag, including null, selects PathGasMl.
            NavigatorHelper.StartInWorkingDir(localization == "rus" ? NavigatorHelper.PathGas : NavigatorHelper.PathGasMl);
        }

        private void StartLqGas(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathLiquidGas);
        }

        private void StartDha(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathDha);
        }
        
        private void StartGasoline(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathGasoline);
        }

        private void StartDistillation(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathDistillation);
        }

        private void StartEnergetic(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var param = button.Tag.ToString();
            // Tag "e20" selects PathEnergetic20; every other value selects PathEnergetic30.
            NavigatorHelper.StartInWorkingDir(param == "e20" ? NavigatorHelper.PathEnergetic20 : NavigatorHelper.PathEnergetic30);
        }

        private void StartPolymer(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathPolymer);
        }

        private void StartTrend(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathTrend);
        }

        private void StartShewhart(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathShewhart);
        }

        /// <summary>
        /// Like the other To...Page handlers, the page is created once, stored in a NavigatorHelper
        /// property and reused on later visits; nothing happens without a navigation host.
        /// </summary>
        private void ToSequencePage(object sender, RoutedEventArgs e)
        {
            if (NavigationService == null)
            {
                return;
            }
            if (NavigatorHelper.Sequences == null)
            {
                NavigatorHelper.Sequences = new PageSequences();
            }
            NavigationService.Navigate(NavigatorHelper.Sequences);
        }

        private void ToReportsPage(object sender, RoutedEventArgs e)
        {
            if (NavigationService == null)
            {
                return;
            }
            if (NavigatorHelper.Reports == null)
            {
                NavigatorHelper.Reports = new PageReports("");
            }
            NavigationService.Navigate(NavigatorHelper.Reports);
        }

        private void ToSimLibraryPage(object sender, RoutedEventArgs e)
        {
            if (NavigationService == null)
            {
                return;
            }
            if (NavigatorHelper.SimLibrary == null)
            {
                NavigatorHelper.SimLibrary = new PageSimLibrary();
            }
            NavigationService.Navigate(NavigatorHelper.SimLibrary);
        }

        private void StartAccountManager(object sender, RoutedEventArgs e)
        {
            AccountManager.Instance.Login();
        }

        private void ToAuditPage(object sender, RoutedEventArgs e)
        {
            // Detailed audit is enabled only when GLP is set up, at least one account exists and
            // an active account holds the Audit permission; it decides between the audit trail tab
            // and the watched files tab.
            var IsShowDetailedAudit = GLPCommon.Settings.IsGLPSetuped &&
                                      AccountManager.Instance.Accounts.Count != 0 &&
                                      (AccountManager.Instance.Active != null && 
                                       AccountManager.Instance.CheckPermissions(Permissions.Audit));

            var tabName = IsShowDetailedAudit ? TabAuditTrail : TabWatchedFiles;
            
            if (NavigationService == null)
            {
                return;
            }

            if (NavigatorHelper.Audit == null)
            {
                NavigatorHelper.Audit = new PageAudit();
            }

            // The flag is copied to the shared page on every visit, since the active account and
            // its permissions can change between visits.
            NavigatorHelper.Audit.IsShowDetailedAudit = IsShowDetailedAudit;

            switch (tabName)
            {
                case TabAuditTrail:
                    NavigatorHelper.Audit.TabAuditTrail.IsSelected = true;
                    break;
                case TabWatchedFiles:
                    NavigatorHelper.Audit.TabWatchedFiles.IsSelected = true;
                    break;
                case TabVersions:
                    NavigatorHelper.Audit.TabVersions.IsSelected = true;
                    break;
            }

            NavigationService.Navigate(NavigatorHelper.Audit);
        }

        /// <summary>
        /// Конвертер цифровых значений в текстовый формат данных
        /// </summary>
        private void StartConverter(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathConverter);
        }

        private void StartUnitConverter(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathUnitConverter);
        }
        

        /// <summary>
        /// Builds one submenu per connection that has a Binary folder under the panel's diagnostic
        /// log directory, skipping the others. PM2 connections get the PM2 icon and plugin id, all
        /// others PM3, and GetBinaryLogsMenu fills each submenu with its log files. The menu opens
        /// even when no connection qualified.
        /// </summary>
        private void StartDiagnosticDetail(object sender, RoutedEventArgs e)
        {
            var menu = new ContextMenu();

            var connections = Helpers.Connections.Instance.ConnectionList;

            foreach (var connection in connections)
            {
                var diagnosticFolder = Path.Combine(Path.Combine(NavigatorHelper.PathLogs, "Welnovel.Panel.UI\\DiagnosticLog"), connection.Name, "Binary");
                if (!Directory.Exists(diagnosticFolder))
                {
                    continue;
                }

                var icon = connection.IsPm2 ? NavigatorHelper.GetIcon("IconPanelPm2") : NavigatorHelper.GetIcon("IconPanelPm3");
                var connectionItem = new MenuItem
                {
                    Header = connection.Name,
                    Icon = icon
                };

                var panelType = connection.IsPm2 ? "PM2" : "PM3";
                connectionItem = GetBinaryLogsMenu(connectionItem, panelType, diagnosticFolder);
                menu.Items.Add(connectionItem);
            }

            menu.IsOpen = true;
        }
        private void StartMethodConverter(object sender, RoutedEventArgs e)
        {
            if (NavigationService == null)
            {
                return;
            }
            if (NavigatorHelper.MethodConverter == null)
            {
                NavigatorHelper.MethodConverter = new PageMethodConverter();
            }
            NavigationService.Navigate(NavigatorHelper.MethodConverter);
        }

        private void StartGasCalculator(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathGasCalculator);
        }

        private void StartUpdates(object sender, RoutedEventArgs e)
        {
            // ToBrowserPage accepts this address because it contains "http", and shows it in the
            // shared embedded browser page.
            ToBrowserPage("https://updates.example/download/a3");
        }

        /// <summary>
        /// Sets both the 3.0 ini file and the 3.1 global settings back to the old storage type, and
        /// hides the update warning once both calls return.
        /// </summary>
        private void OldStorageFormatSetter(object sender, RoutedEventArgs e)
        {
            OldStorageFormat30();
            OldStorageFormat31();
            MessageUpdateRequired.Visibility = Visibility.Collapsed;
        }

        private void StartTeamViewer(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathTeamViewer);
        }

        private void StartRuDesktop(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathRuDesktop);
        }
        
        private void StartAnyDesk(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathAnyDesk);
        }

        private void StartUltraViewer(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathUltraViewer);
        }

        private void StartAssistant(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathAssistant);
        }

        private void StartScreenRecord(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.Instance.ScreenRecordStart();
        }
        
        private void StopScreenRecord(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.Instance.ScreenRecordStop();
        }

        /// <summary>
        /// On first use the contacts page is written as UTF-8 from the embedded Contacts resource,
        /// creating its folder if needed; later visits reuse the existing file. The shared browser
        /// page is pointed at it even without a navigation host, and any file or browser error is
        /// logged.
        /// </summary>
        private void ToContactsPage(object sender, RoutedEventArgs e)
        {
            var path = NavigatorHelper.PathContacts;
            var directory = Path.GetDirectoryName(path) ?? "";

            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                if (!File.Exists(path))
                {
                    File.WriteAllText(path, Properties.Resources.Contacts, Encoding.UTF8);
                }

                if (NavigatorHelper.WebBrowser == null)
                {
                    NavigatorHelper.WebBrowser = new PageWebBrowser();
                }

                NavigatorHelper.WebBrowser.WBrowser.Navigate(path);
                if (NavigationService != null)
                {
                    NavigationService.Navigate(NavigatorHelper.WebBrowser);
                }
            }
            catch (Exception ex)
            {
                StaticLog.LogError(ex.Message);
            }
        }

        private void ToVkontaktePage(object sender, RoutedEventArgs e)
        {
            // Process.Start with a web address opens it in the default browser.
            Process.Start("https://social.example/company");
        }

        /// <summary>
        /// Fills Infos in display order: a versions header with a details button, one row per
        /// listed module, a data size header with a folders button, the folder sizes, a free space
        /// header, then one row per fixed drive. InfosButtonClick later tells the two button rows
        /// apart by their Value text.
        /// </summary>
        private void SetInfos()
        {
            Infos.Add(new Info
            {
                Name = Properties.Resources.StartAnalytic,
                Value = Properties.Resources.InfoVersionsDetails,
                IsHeader = true,
                IsButton = true
            });

            foreach (var version in _versions)
            {
                var name = version.Name;

                // Protected modules are hidden except the core library, which is shown under the
                // InfoVersion caption instead of its file name.
                if (version.IsProtected && name != "Analytic3Core.dll")
                {
                    continue;
                }

                // Entries missing a path or a version string are not shown.
                if (string.IsNullOrEmpty(version.Path) || string.IsNullOrEmpty(version.VersionValue))
                {
                    continue;
                }

                if (name == "Analytic3Core.dll")
                {
                    name = Properties.Resources.InfoVersion;
                }
                
                Infos.Add(new Info
                {
                    Name = name,
                    Value = version.VersionValue
                });

            }

            Infos.Add(new Info
            {
                Name = Properties.Resources.InfoDataSize,
                Value = Properties.Resources.InfoOpenFolders,                                 
                IsHeader = true,
                IsButton = true,
            });

            GetDataSize();

            Infos.Add(new Info
            {
                Name = Properties.Resources.InfoFreeDrivesSpace,
                IsHeader = true
            });

            GetFreeSpace();
        }

        /// <summary>
        /// Compares the clicked button's content with the InfoVersionsDetails text: that button
        /// opens the Versions tab of the shared audit page, any other opens a menu of data folders.
        /// Each item is disabled when its path does not exist, and every item uses OpenFolder, so
        /// the PathFar item, checked with File.Exists, starts that executable rather than opening a
        /// folder.
        /// </summary>
        private void InfosButtonClick(object sender, RoutedEventArgs e)
        {
            if (((Button)sender).Content.ToString() == Properties.Resources.InfoVersionsDetails)
            {
                if (NavigationService == null)
                {
                    return;
                }

                // Same rule as in ToAuditPage; here the Versions tab is selected whatever the
                // result.
                var IsShowDetailedAudit = GLPCommon.Settings.IsGLPSetuped &&
                          AccountManager.Instance.Accounts.Count != 0 &&
                          (AccountManager.Instance.Active != null &&
                           AccountManager.Instance.CheckPermissions(Permissions.Audit));
                if (NavigatorHelper.Audit == null)
                {
                    NavigatorHelper.Audit = new PageAudit();
                }

                NavigatorHelper.Audit.TabVersions.IsSelected = true;
                NavigatorHelper.Audit.IsShowDetailedAudit = IsShowDetailedAudit;

                NavigationService.Navigate(NavigatorHelper.Audit);
                return;
            }

            var menu = new ContextMenu();

            var path = Analytic3DataPath.Projects;
            var isPathExists = Directory.Exists(path);
            var dataStoreItem = new MenuItem
            {
                Header = Properties.Resources.StartOpenDataStore,
                Tag = path,
                Icon = NavigatorHelper.GetIcon("IconFolder"),
                IsEnabled = isPathExists
            };
            dataStoreItem.Click += OpenFolder;
            menu.Items.Add(dataStoreItem);

            path = NavigatorHelper.PathBackup;
            isPathExists = Directory.Exists(path);
            var backupItem = new MenuItem
            {
                Header = Properties.Resources.StartOpenBackup,
                Tag = path,
                Icon = NavigatorHelper.GetIcon("IconFolder"),
                IsEnabled = isPathExists
            };
            backupItem.Click += OpenFolder;
            menu.Items.Add(backupItem);


            path = NavigatorHelper.PathLogs;
            isPathExists = Directory.Exists(path);
            var logsItem = new MenuItem
            {
                Header = Properties.Resources.StartOpenLogs,
                Tag = path,
                Icon = NavigatorHelper.GetIcon("IconFolder"),
                IsEnabled = isPathExists
            };
            logsItem.Click += OpenFolder;
            menu.Items.Add(logsItem);

            path = Path.Combine(NavigatorHelper.PathDataPanel20, "Firmware");
            isPathExists = Directory.Exists(path);
            var firmwareItem = new MenuItem
            {
                Header = Properties.Resources.StartOpenFirmware,
                Tag = path,
                Icon = NavigatorHelper.GetIcon("IconFolder"),
                IsEnabled = isPathExists
            };
            firmwareItem.Click += OpenFolder;
            menu.Items.Add(firmwareItem);

            path = NavigatorHelper.PathDocs;
            isPathExists = Directory.Exists(path);
            var docsItem = new MenuItem
            {
                Header = Properties.Resources.DocsLibrary,
                Tag = path,
                Icon = NavigatorHelper.GetIcon("IconFolder"),
                IsEnabled = isPathExists
            };
            docsItem.Click += OpenFolder;
            menu.Items.Add(docsItem);

            path = NavigatorHelper.PathLessons;
            isPathExists = Directory.Exists(path);
            var lessonsItem = new MenuItem
            {
                Header = Properties.Resources.DocsVideo,
                Tag = path,
                Icon = NavigatorHelper.GetIcon("IconFolder"),
                IsEnabled = isPathExists
            };
            lessonsItem.Click += OpenFolder;
            menu.Items.Add(lessonsItem);


            // The per-user local application data folder of the current Windows account.
            path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            isPathExists = Directory.Exists(path);
            var localSettingsItem = new MenuItem
            {
                Header = "Local Settings",
                Tag = path,
                Icon = NavigatorHelper.GetIcon("IconFolder"),
                IsEnabled = isPathExists
            };
            localSettingsItem.Click += OpenFolder;
            menu.Items.Add(localSettingsItem);

            menu.Items.Add(new Separator());

            path = NavigatorHelper.PathFar;
            isPathExists = File.Exists(path);
            var farItem = new MenuItem
            {
                Header = "Far Manager",
                Tag = path,
                Icon = NavigatorHelper.GetIcon("IconFar"),
                IsEnabled = isPathExists
            };
            farItem.Click += OpenFolder;
            menu.Items.Add(farItem);

            menu.IsOpen = true;
        }

        /// <summary>
        /// Adds one row per data folder with its size in megabytes. Each GetDirSize call catches
        /// its own errors and returns a dash, so the outer catch only handles failures from
        /// evaluating the path properties themselves, after which the remaining rows are missing.
        /// </summary>
        private void GetDataSize()
        {
            try
            {
                Infos.Add(new Info
                {
                    Name = Properties.Resources.InfoDataStore,
                    Value = GetDirSize(Analytic3DataPath.Root)
                });
                Infos.Add(new Info
                {
                    Name = Properties.Resources.InfoAudit,
                    Value = GetDirSize(GLPCommon.RootFolder)
                });
                Infos.Add(new Info
                {
                    Name = Properties.Resources.InfoBackup,
                    Value = GetDirSize(Path.Combine(NavigatorHelper.PathDataSettings, "Backup"))
                });
                Infos.Add(new Info
                {
                    Name = Properties.Resources.InfoLogs,
                    Value = GetDirSize(NavigatorHelper.PathLogs)
                });
                Infos.Add(new Info
                {
                    Name = Properties.Resources.InfoDocs,
                    Value = GetDirSize(NavigatorHelper.PathDocs)
                });
                Infos.Add(new Info
                {
                    Name = Properties.Resources.InfoWelnovelSoft,
                    Value = GetDirSize(NavigatorHelper.PathAppWelnovel)
                });
            }
            catch (Exception ex)
            {
                StaticLog.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Sums the lengths of all files in path and its subfolders and rounds to one decimal
        /// megabyte, e.g. 5,347,737 bytes / 1,048,576 gives 5.1. The number is formatted in the
        /// current UI culture, so a Russian culture shows "5,1". A missing folder or an access
        /// error while enumerating gives "–" and a log entry.
        /// </summary>
        private static string GetDirSize(string path)
        {
            try
            {
                var info = new DirectoryInfo(path);
                var size = Math.Round(info.EnumerateFiles("*", SearchOption.AllDirectories).Sum(fi => fi.Length) / 1024.0 / 1024.0, 1);
                return size >= 0 ? size.ToString(CultureInfo.CurrentUICulture) : "–";
            }
            catch
            {
                StaticLog.LogError("PageStart | GetDirSize | " + path);
                return "–";
            }
        }

        /// <summary>
        /// Adds one row per fixed drive with free megabytes and percentage free: 52,428,800,000
        /// free of 256,000,000,000 bytes shows "50000 (20.5%)", since that is exactly 50,000 MB and
        /// 20.48 rounds to 20.5. The label is the volume label plus drive letter, e.g. "System C:",
        /// or the default label text plus "C:" when unlabelled. The catch is outside the loop, so
        /// an error on one drive ends the listing there.
        /// </summary>
        private void GetFreeSpace()
        {
            try
            {
                var drives = DriveInfo.GetDrives();
                foreach (var drive in drives)
                {
                    if (drive.DriveType != DriveType.Fixed)
                    {
                        continue;
                    }
                    var sizeInMb = Math.Round(drive.AvailableFreeSpace / 1024.0 / 1024.0, 1);
                    var sizeInPc = Math.Round(100.0 * ((double)drive.AvailableFreeSpace / (double)drive.TotalSize), 1);
                    var driveSpaceName = string.IsNullOrEmpty(drive.VolumeLabel)
                        ? Properties.Resources.InfoDefaultDriveLabel + drive.Name.Replace("\\", "") : drive.VolumeLabel + " " + drive.Name.Replace("\\", "");
                    Infos.Add(new Info
                    {
                        Name = driveSpaceName,
                        Value = string.Format("{0} ({1}%)", sizeInMb, sizeInPc)
                    });
                }
            }
            catch
            {
                StaticLog.LogError("PageStart | GetFreeSpace");
            }
        }
        
        /// <summary>
        /// Runs only when IsNeedCheckCompatibility agrees; then each version flagged
        /// IsCheckCompatibility whose number is below ControlVersion is listed, one name per line,
        /// in the update warning. For example "3.1.18.0601" gives 180601, below 180829, so its name
        /// is listed; when none is below, the warning stays hidden.
        /// </summary>
        private void CheckCompatibility()
        {
            if (!IsNeedCheckCompatibility())
            {
                return;
            }

            var message = string.Empty;

            foreach (var version in _versions.Where(v => v.IsCheckCompatibility))
            {
                if (GetVersionInt(version.VersionValue) < ControlVersion)
                {
                    message += version.Name + Environment.NewLine;
                }
            }

            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            MessageUpdateRequiredList.Text = message;
            MessageUpdateRequired.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// True only when the new storage type is selected in the 3.0 ini text or in the 3.1 global
        /// settings, and at least one PathAnalytic30 or PathAnalytic31 entry is at or above
        /// ControlVersion. Any exception, such as a missing ini file, logs an error and returns
        /// false, so the check is skipped even if the 3.1 settings use the new type.
        /// </summary>
        private bool IsNeedCheckCompatibility()
        {
            try
            {
                var fileText = File.ReadAllText(Path.Combine(NavigatorHelper.PathDataSettings, "Analytic30\\settings.ini"));
                var storage = new UniversalStorage();
                storage.Load(Paths.GlobalSettingsAnalytic31FileName);
                var globalSettings = new GlobalSettings(storage);
                return (fileText.Contains("ChrxType=NewType") || globalSettings.ChrxType == SaveFormatType.NewType) &&
                       _versions
                           .Where(v => v.Path == NavigatorHelper.PathAnalytic30 || v.Path == NavigatorHelper.PathAnalytic31)
                           .Any(version => GetVersionInt(version.VersionValue) >= ControlVersion);
            }
            catch
            {
                StaticLog.LogError("Ошибка чтения настроек");
                return false;
            }
        }

        /// <summary>
        /// Turns a dotted version string into the number compared with ControlVersion; version must
        /// not be null, since Split runs before the try block.
        /// </summary>
        private static int GetVersionInt(string version)
        {
            var result = 0;
            var versions = version.Split('.');
            // Versions with fewer than four dotted parts count as 0, so they are always below
            // ControlVersion and get listed as needing an update in CheckCompatibility.
            if (versions.Length < 4)
            {
                return result;
            }
            try
            {
                // Concatenates the third and fourth dotted parts as text rather than adding them,
                // e.g. "3.1.18.0829" gives "18"+"0829" = 180829, which is compared with
                // ControlVersion. A zero-padded fourth part is needed for this ordering to hold.
                // An overflowing or non-numeric result falls back to 0.
                result = Convert.ToInt32(versions[2] + versions[3]);
            }
            catch
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Rewrites every "ChrxType=NewType" in the 3.0 ini file to "ChrxType=OldType"; a missing
        /// file or any I/O error leaves it unchanged without reporting.
        /// </summary>
        private static void OldStorageFormat30()
        {
            try
            {
                var path = Path.Combine(NavigatorHelper.PathDataSettings, "Analytic30\\settings.ini");

                if (!File.Exists(path))
                {
                    return;
                }
                var text = File.ReadAllText(path);
                text = Regex.Replace(text, "ChrxType=NewType", "ChrxType=OldType");
                File.WriteAllText(path, text);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads the 3.1 global settings, changes the storage type through the GlobalSettings
        /// wrapper and saves the same UniversalStorage object, so the change persists only if the
        /// wrapper writes into that storage.
        /// </summary>
        private static void OldStorageFormat31()
        {
            var storage = new UniversalStorage();
            storage.Load(Paths.GlobalSettingsAnalytic31FileName);
            var globalSettings = new GlobalSettings(storage);
            globalSettings.ChrxType = SaveFormatType.OldType;
            storage.Save();
        }

        /// <summary>
        /// Starts whatever the Tag names through the shell, so folders open in a window and
        /// executables run; any failure is logged with a fixed message.
        /// </summary>
        private static void OpenFolder(object sender, RoutedEventArgs e)
        {
            var path = ((MenuItem)sender).Tag.ToString();
            try
            {
                Process.Start(path);
            }
            catch
            {
                StaticLog.LogError("PageStart | OpenFolder | Path not found");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the handler to a local keeps a subscriber that detaches on another thread from
        /// making the delegate null between the check and the call.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Uses one shared PageLicense, created on first use with a null argument and reused
        /// afterwards.
        /// </summary>
        private void LicensesClick(object sender, RoutedEventArgs e)
        {
            if (NavigationService == null)
            {
                return;
            }
            if (NavigatorHelper.LicenseInfo == null)
            {
                NavigatorHelper.LicenseInfo = new PageLicense(null);
            }
            NavigationService.Navigate(NavigatorHelper.LicenseInfo);
        }
    }
}
