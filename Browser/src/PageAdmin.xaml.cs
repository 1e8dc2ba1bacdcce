/*
 * Backs the administration page. It binds the data-store and audit-trail state to the view through
 * INotifyPropertyChanged, and runs external tools that secure, move, back up and restore the data
 * store. Most handlers confirm with the user first. They then either start a console tool through
 * ProcessExecutor, whose output lines are handled on the UI thread and parsed for status, or queue
 * long file copies on the thread pool, which post progress back through Dispatcher.Invoke. The
 * live data-store root is Analytic3DataPath.Root and the live audit root is GLPCommon.RootFolder.
 * The bound properties hold only the candidates the user picked until an action applies them. A
 * backup copies settings files into the store's Settings folder before packing, and a restore
 * copies that folder back out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Browser.Helpers;
using Welnovel.Account;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.GLPLibrary;
using DataStore = System.Windows.Controls.Page;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace Browser
{
    [Localizable(false)]
    public partial class PageAdmin : DataStore, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the console process started last. Each call to ConsoleOutput or
        /// GetProgressFromConsoleOutput overwrites the reference.
        /// </summary>
        private ProcessExecutor _executor;
        private string _auditRootFolder;

        /// <summary>
        /// Audit folder chosen in the view. It starts as the configured GLP root, or
        /// DefaultAuditTrail before setup. AuditTrailActionClick compares it with
        /// GLPCommon.RootFolder and does nothing while the two are equal.
        /// </summary>
        public string AuditRootFolder
        {
            get { return _auditRootFolder; }
            set
            {
                _auditRootFolder = value;
                OnPropertyChanged("AuditRootFolder");
            }
        }

        private bool _isDataStoreLock;
        /// <summary>
        /// True while the primary store is secured. It is set from a folder check at start-up,
        /// right away by the lock handlers, and again whenever the tool prints a "Data store
        /// access" line.
        /// </summary>
        public bool IsDataStoreLock
        {
            get { return _isDataStoreLock; }
            set
            {
                _isDataStoreLock = value; 
                OnPropertyChanged("IsDataStoreLock");
            }
        }

        private bool _isDataStoreChanged;
        public bool IsDataStoreChanged
        {
            get { return _isDataStoreChanged; }
            set
            {
                _isDataStoreChanged = value;
                OnPropertyChanged("IsDataStoreChanged");
            }
        }

        private string _dataStorePrimary;
        /// <summary>
        /// Candidate primary root shown in the view. It can differ from Analytic3DataPath.Root
        /// until a move finishes. It is set back to the live root when the folder is refused, and
        /// to the old root when the move fails.
        /// </summary>
        public string DataStorePrimary
        {
            get { return _dataStorePrimary; }
            set
            {
                _dataStorePrimary = value;
                OnPropertyChanged("DataStorePrimary");
            }
        }

        private string _dataStoreSecondary;
        /// <summary>
        /// Secondary store folder. Unlike the primary, each new pick is written to BrowserSettings
        /// straight away.
        /// </summary>
        public string DataStoreSecondary
        {
            get { return _dataStoreSecondary; }
            set
            {
                _dataStoreSecondary = value;
                OnPropertyChanged("DataStoreSecondary");
            }
        }

        private string _auditSetLocationButtonText;

        /// <summary>
        /// Label of the audit-location button: the "move" text once GLP is set up, the "create"
        /// text before that.
        /// </summary>
        public string AuditSetLocationButtonText
        {
            get { return _auditSetLocationButtonText; }
            set
            {
                _auditSetLocationButtonText = value;
                OnPropertyChanged("AuditSetLocationButtonText");
            }
        }

        private bool _isSecondaryDataStoreLinked;

        /// <summary>
        /// Whether the SecondaryDataStore directory link exists under Projects. It is re-read after
        /// each add or delete of the link.
        /// </summary>
        public bool IsSecondaryDataStoreLinked
        {
            get { return _isSecondaryDataStoreLinked; }
            set
            {
                _isSecondaryDataStoreLinked = value;
                OnPropertyChanged("IsSecondaryDataStoreLinked");
            }
        }


        /// <summary>
        /// Filled once in the constructor from the Windows role check.
        /// </summary>
        public bool IsAdmin { get; set; }

        private readonly string _warningCaption = Properties.Resources.MessageCaptionWarning;

        /// <summary>
        /// Name of the directory link made inside the primary Projects folder. The link points to
        /// the secondary store's Projects folder.
        /// </summary>
        public const string SecondaryDataStoreLink = "SecondaryDataStore";
        /// <summary>
        /// Shown as the audit folder until GLP is set up.
        /// </summary>
        private const string DefaultAuditTrail = "C:\\Analytic 3 Audit";
        /// <summary>
        /// Semicolon-joined menu tag, e.g. "E:\;C:\S\Conn;C:\D\Projects\A": drive, connection path,
        /// then project paths. ItemConnectionOnClick sets it on the UI thread and CopyMethodApp
        /// reads it on a pool thread.
        /// </summary>
        private string _paths = String.Empty;

        public PageAdmin()
        {
            InitializeComponent();

            IsAdmin = AdminCheck();

            // The primary picker starts at the live root, so ChangeDataStorePrimaryLocation does
            // nothing until a different folder is chosen.
            DataStorePrimary = Analytic3DataPath.Root;
            DataStoreSecondary = BrowserSettings.Instance.DataStoreSecondary;

            // A secured root folder counts as a locked store.
            IsDataStoreLock = NavigatorHelper.CheckFolderSecure(Analytic3DataPath.Root);
            IsSecondaryDataStoreLinked = CheckSecondaryDataStoreLink();

            // GLP setup state picks between the move and create labels.
            AuditSetLocationButtonText = GLPCommon.Settings.IsGLPSetuped
                ? Properties.Resources.AdminFolderMove
                : Properties.Resources.AdminFolderCreate;

            // Same security test as for the data store, applied to the audit root.
            var isSecuredAuditTrail = NavigatorHelper.CheckFolderSecure(GLPCommon.RootFolder);
            #region log
            StaticLog.LogInfo("IsGLPSetuped: " + GLPCommon.Settings.IsGLPSetuped);
            StaticLog.LogInfo("CheckFolderSecure(GLPCommon.RootFolder): " + isSecuredAuditTrail);
            #endregion log

            // Setup plus a secured audit root is taken as proof the audit trail works, so the
            // active flag is switched on. This code never switches it off.
            if (GLPCommon.Settings.IsGLPSetuped && isSecuredAuditTrail && !GLPCommon.Settings.IsGLPActive)
                GLPCommon.Settings.IsGLPActive = true;

            // Until setup, the default path is offered as the place to create the audit trail.
            AuditRootFolder = GLPCommon.Settings.IsGLPSetuped ? GLPCommon.RootFolder : DefaultAuditTrail;
        }

        /// <summary>
        /// Checks the current Windows identity against the built-in Administrators role. Without
        /// elevation this is false even for an administrator account.
        /// </summary>
        private static bool AdminCheck()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Clears and shows the output box, then starts the tool. Each output line is handled
        /// inside Dispatcher.Invoke, so the callback can touch controls whatever thread it arrives
        /// on.
        /// </summary>
        private void ConsoleOutput(string fileName, string arguments)
        {
            Output.Text = string.Empty;
            Output.Visibility = Visibility.Visible;

            _executor = ProcessExecutor.Start(fileName, arguments, output =>
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {

                    // The exact line "Complete" is replaced by the localized message, preceded by
                    // a blank line.
                    if (output == "Complete") output = Environment.NewLine + Properties.Resources.MessageComplete;
                    // These markers keep IsDataStoreLock in step with what the tool actually
                    // reached. This can differ from the value set optimistically by the lock
                    // handlers.
                    if (output.Contains("Data store access: OK")) IsDataStoreLock = false;
                    if (output.Contains("Data store access: SECURE")) IsDataStoreLock = true;
                    // A finished audit create or move restarts the application on the admin page.
                    // The lines after this one run only if the restart does not end the process
                    // first.
                    if (output.Contains("Audit trail moved") || output.Contains("Audit trail created"))
                        NavigatorHelper.Restart("/admin");
                    // Lines mentioning "Trial" are blanked, but they still add an empty line to
                    // the box.
                    if (output.Contains("Trial")) output = string.Empty;

                    Output.Text += output + Environment.NewLine;
                    Output.ScrollToEnd();
                })));
        }

        private void DataStoreAction(string key)
        {
            // LocalDataStore.exe sits in the PathNavigator folder and takes a single switch such
            // as "/secure=true".
            var fileName = Path.Combine(NavigatorHelper.PathNavigator, "LocalDataStore.exe");
            ConsoleOutput(fileName, key);
        }

        /// <summary>
        /// Runs a tool whose output lines carry percentages, and drives the progress bar from them.
        /// It is used for backup restore.
        /// </summary>
        private void GetProgressFromConsoleOutput(string fileName, string arguments)
        {
            Progress.Value = 0;
            Progress.Maximum = 100;
            Progress.Visibility = Visibility.Visible;
            ProgressStatus.Visibility = Visibility.Visible;

            _executor = ProcessExecutor.Start(fileName, arguments,
                output =>
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        #region Progressbar

                        // Takes the digits right after a space and before "%", on a line that
                        // later has " OK". For example, "file.xml  45%  OK" gives "45" and the bar
                        // moves to 45. Lines without a match, or " % OK" with no digits, give an
                        // empty group and leave the bar as it is.
                        var match = Regex.Match(output, " (\\d*)%.* OK");

                        var processInPercent = match.Groups[1].Value;
                        if (!string.IsNullOrEmpty(processInPercent))
                        {
                            ProgressStatus.Text = output;
                            var valBar = Convert.ToInt32(processInPercent);
                            Progress.Value = valBar;
                        }

                        #endregion Progressbar

                        // The settings copy-back runs only on one of these two exact completion
                        // lines.
                        if (output == "All OK" || output == "Готово")
                        {
                            CopySettingsFromDataStore();
                        }
                    })));
        }

        /// <summary>
        /// Builds a context menu each time it is clicked. There is one entry per removable drive,
        /// each with one sub-item per connection carrying the tag for ItemConnectionOnClick. With
        /// no removable drive the menu opens empty.
        /// </summary>
        private void AddConnectionToDistrib(object sender, RoutedEventArgs e)
        {
            var contextMenu = new ContextMenu();
            foreach (var item in DriveInfo.GetDrives()
                .Where(d => d.DriveType == DriveType.Removable))
            {
                var mitem = new MenuItem { Header = item.Name };
                foreach (var connection in Connections.Instance.ConnectionList)
                {
                    // The tag starts with the drive and the connection folder, then appends every
                    // project path, all joined by ";".
                    var tag = item.Name + ";" + connection.Path;
                    foreach (var projectPath in connection.Projects)
                    {
                        tag += ";" + projectPath;
                    }

                    var connitem = new MenuItem { Header = connection.Name, Tag = tag };
                    connitem.Click += ItemConnectionOnClick;
                    mitem.Items.Add(connitem);
                }

                contextMenu.Items.Add(mitem);
            }

            contextMenu.IsOpen = true;
        }

        private void ItemConnectionOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // The sender is assumed to be one of the menu items built above, so its Tag is the
            // joined path string.
            var item = (MenuItem)sender;
            _paths = item.Tag.ToString();
            // The copy runs on a pool thread. Progress updates therefore go through
            // Dispatcher.Invoke in CopyMethodApp.
            ThreadPool.QueueUserWorkItem(w => CopyMethodApp());
        }

        /// <summary>
        /// Copies a connection's folder to "&lt;drive&gt;method", then on request copies each
        /// project's files to "&lt;drive&gt;method\Temp".
        /// </summary>
        private void CopyMethodApp()
        {
            var splitPaths = _paths.Split(';');
            // A tag needs at least a drive and a connection path.
            if (splitPaths.Length < 2) return;
            var disk = splitPaths[0];
            var localPath = splitPaths[1];

            // Re-roots the connection folder by swapping the PathDataSettings text for
            // "<drive>method". For example, "C:\S\Conn" with PathDataSettings "C:\S" and drive
            // "E:\" becomes "E:\method\Conn". If the prefix is absent, the path comes back
            // unchanged.
            var destDir = localPath.Replace(NavigatorHelper.PathDataSettings, Path.Combine(disk, "method"));
            NavigatorHelper.DirCopySafety(localPath, destDir);
            var result = MessageBox.Show(Properties.Resources.MessageCopyProjectsWithConnection, string.Empty,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes) return;
            // Keeps only the tag entries that contain Analytic3DataPath.Projects. The drive and
            // connection entries drop out unless they contain it too.
            var projects = splitPaths.Where(p => p.Contains(Analytic3DataPath.Projects)).ToList();
            foreach (var project in projects)
            {
                var allFiles = Directory.GetFiles(project, "*.*", SearchOption.AllDirectories);
                Dispatcher.Invoke(new Action(() =>
                {
                    Progress.Visibility = Visibility.Visible;
                    Progress.Value = 0;
                    // The bar is reset for each project, sized to that project's file count.
                    Progress.Maximum = allFiles.Length;
                }));

                foreach (var file in allFiles)
                {
                    // Keeps the path from the first "Projects\" onward. For example,
                    // "C:\D\Projects\A\x.chrx" becomes "Projects\A\x.chrx" and lands at
                    // "E:\method\Temp\Projects\A\x.chrx". If a path lacks that segment, IndexOf
                    // gives -1 and Substring throws.
                    var i = file.IndexOf(@"Projects\", StringComparison.InvariantCulture);
                    var relativePath = file.Substring(i);
                    var newPath = Path.Combine(disk, @"method\Temp", relativePath);
                    Dispatcher.Invoke(new Action(() => Progress.Value++));
                    NavigatorHelper.DirCopySafety(file, newPath);
                }
            }
            // Runs once after all projects, and also when no project matched.
            Dispatcher.Invoke(new Action(() =>
            {
                Progress.Visibility = Visibility.Hidden;
                Progress.Value = 0;
            }));
        }

        /// <summary>
        /// Builds the hash report. It fills the HashReport template's "!DATA!" with one XAML table
        /// row per protected version whose file exists under PathAppWelnovel, and fills "!DATE!"
        /// with the current time. It then saves the text under Reports\Hash, converts it to XPS and
        /// opens the XPS file.
        /// </summary>
        private void CreateReportByHashClick(object sender, RoutedEventArgs e)
        {
            var text = Properties.Resources.HashReport;
            var fullText = string.Empty;
            foreach (var version in NavigatorHelper.Instance.Versions)
                if (version.Path != null && File.Exists(Path.Combine(NavigatorHelper.PathAppWelnovel, version.Path)) && version.IsProtected)
                {
                    // The fourth column shows whether the stored hash check passed.
                    var textHash = version.IsHashCorrect ? Properties.Resources.AdminHashCorrect : Properties.Resources.AdminHashIncorrect;
                    fullText += "<TableRow>" + Environment.NewLine;
                    // Every value is escaped with SafeXamlChar, so text such as "a<b" cannot break
                    // the template markup.
                    fullText += "<TableCell><Paragraph>" + version.Name.SafeXamlChar() + "</Paragraph></TableCell>" + Environment.NewLine;
                    fullText += "<TableCell><Paragraph>" + version.VersionValue.SafeXamlChar() + "</Paragraph></TableCell>" + Environment.NewLine;
                    fullText += "<TableCell><Paragraph>" + version.Hash.SafeXamlChar() + "</Paragraph></TableCell>" + Environment.NewLine;
                    fullText += "<TableCell><Paragraph>" + textHash.SafeXamlChar() + "</Paragraph></TableCell>" + Environment.NewLine;
                    fullText += "</TableRow>" + Environment.NewLine;
                }
            text = text.Replace("!DATA!", fullText);
            text = text.Replace("!DATE!", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            var pathByDate = Path.Combine(Analytic3DataPath.Reports, "Hash");

            // Hyphens replace the colons of the shown time because colons are not allowed in file
            // names.
            var fileDate = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
            var pathFileXaml = Path.Combine(pathByDate, fileDate + ".xaml");
            // Creating the folder and writing the file both happen inside the scope returned by
            // SecureUser.TryImpersonate.
            using (SecureUser.TryImpersonate())
            {
                if (!Directory.Exists(pathByDate))
                    Directory.CreateDirectory(pathByDate);
                File.WriteAllText(pathFileXaml, text, Encoding.UTF8);

                // If the XAML file is not there, there is nothing to convert, so the method stops
                // here.
                if (!File.Exists(pathFileXaml)) return;
            }

            NavigatorHelper.CreateXpsReport(pathFileXaml);
            // The XPS path is built by swapping the extension text. For example, "...\Hash\x.xaml"
            // becomes "...\Hash\x.xps". Every ".xaml" in the path is replaced, not only the last
            // one.
            Process.Start(pathFileXaml.Replace(Path.GetExtension(pathFileXaml), ".xps"));
        }

        /// <summary>
        /// Lets the user pick a parent folder and returns it with "Analytic 3" appended. On cancel
        /// or an empty choice it returns the store's current root, so the bound property keeps its
        /// value.
        /// </summary>
        private static string DataStoreSelectPath(bool isPrimary)
        {
            var currentDataStore = isPrimary ? Analytic3DataPath.Root : BrowserSettings.Instance.DataStoreSecondary;
            var dialog = new FolderBrowserDialog
                {
                    Description = Properties.Resources.AdminSelectNewDataStore,
                    RootFolder = Environment.SpecialFolder.MyComputer
                };

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || string.IsNullOrEmpty(dialog.SelectedPath))
                return currentDataStore;

            // The product folder is always appended; picking a drive root gives "D:\\Analytic 3",
            // which is collapsed to "D:\Analytic 3". A UNC path keeps its leading "\\".
            var combined = Path.Combine(dialog.SelectedPath, "Analytic 3");
            // Collapsing every doubled backslash leaves a UNC path with one leading backslash, and
            // the prefix puts the second one back. For example, "\\srv\share\Analytic 3" stays as
            // it is.
            return (combined.StartsWith(@"\\") ? @"\" : string.Empty) + combined.Replace(@"\\", @"\");
        }

        private void DataStorePrimarySelectorClick(object sender, RoutedEventArgs e)
        {
            // Only the candidate changes here. The real move waits for
            // ChangeDataStorePrimaryLocation.
            DataStorePrimary = DataStoreSelectPath(true);
        }
        private void DataStoreSecondarySelectorClick(object sender, RoutedEventArgs e)
        {
            DataStoreSecondary = DataStoreSelectPath(false);
            // The secondary path is saved at once. The folders themselves are created only by
            // ChangeDataStoreSecondaryLocation.
            BrowserSettings.Instance.DataStoreSecondary = DataStoreSecondary;
        }

        /// <summary>
        /// Checks and confirms the candidate primary folder, then moves the store on a pool thread.
        /// If the current root is missing, it only repoints the root.
        /// </summary>
        private void ChangeDataStorePrimaryLocation(object sender, RoutedEventArgs e)
        {
            var newfolder = DataStorePrimary;
            // An empty candidate, or one equal to the live root, means there is nothing to move.
            if (string.IsNullOrEmpty(newfolder) || newfolder == Analytic3DataPath.Root) return;
            try
            {
                // The drive-type and folder-name checks share one try block. A path without a
                // drive letter, such as a UNC share, makes DriveInfo throw. That error is only
                // logged, and the name checks are skipped with it.
                var disk = new DriveInfo(Path.GetPathRoot(newfolder));
                if (disk.DriveType == DriveType.CDRom
                    || disk.DriveType == DriveType.Ram
                    || disk.DriveType == DriveType.Removable
                    || newfolder.ToLower().Contains("windows")
                    || newfolder.ToLower().Contains("program files"))
                {
                    MessageBox.Show(Properties.Resources.AdminImpossibleFolder);
                    DataStorePrimary = Analytic3DataPath.Root;
                    return;
                }
            }
            catch (Exception ex)
            {
                StaticLog.LogError(ex.ToString());
            }

            var res = MessageBox.Show(string.Format(Properties.Resources.AdminConfirmNewDataStore, newfolder),
                    string.Empty,
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Information);
            if (res != MessageBoxResult.OK) return;

            // A path with no colon is treated as remote, e.g. "\\srv\share\Analytic 3".
            NavigatorHelper.Instance.IsRemoteDataStore = !newfolder.Contains(":");

            // If the old root no longer exists there is nothing to copy. The root is pointed at
            // the new folder and a warning is shown instead.
            if (!Directory.Exists(Analytic3DataPath.Root))
            {
                Analytic3DataPath.Root = newfolder;
                MessageBox.Show(Properties.Resources.ErrorMoveDataStore,
                    _warningCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // The copy runs off the UI thread. MoveDataStore marshals every control update.
            ThreadPool.QueueUserWorkItem(w=>MoveDataStore(newfolder));
        }

        /// <summary>
        /// Creates the secondary folder and its Projects subfolder if they are missing. A failure
        /// is only logged, and the path is saved to settings either way.
        /// </summary>
        private void ChangeDataStoreSecondaryLocation(object sender, RoutedEventArgs e)
        {
            
            try
            {
                var dataStorepath = Path.Combine(DataStoreSecondary, "Projects");
                if (!Directory.Exists(DataStoreSecondary))
                    Directory.CreateDirectory(DataStoreSecondary);
                if (!Directory.Exists(dataStorepath))
                    Directory.CreateDirectory(dataStorepath);
            }
            catch (Exception ex)
            {
                StaticLog.LogError(ex.ToString());
            }
            BrowserSettings.Instance.DataStoreSecondary = DataStoreSecondary;
        }

        /// <summary>
        /// Copies every file from the old root to the new one, with progress. On any exception it
        /// reports the error, sets DataStorePrimary back and leaves the root unchanged. On success
        /// it deletes the old tree, but only when the new tree holds files, and then switches
        /// Analytic3DataPath.Root.
        /// </summary>
        private void MoveDataStore(string newfolder)
        {
            var message = Properties.Resources.ErrorChangeDataStoreNotAccess;
            var oldfolder = Analytic3DataPath.Root;
            try
            {
                var allFiles = Directory.GetFiles(oldfolder, "*", SearchOption.AllDirectories);
                // An empty old store returns here without switching the root.
                if (allFiles.Length < 1) return;
                Dispatcher.Invoke(new Action(() =>
                {
                    Output.Visibility = Visibility.Visible;
                    Progress.Visibility = Visibility.Visible;
                    Progress.Value = 0;
                    Progress.Maximum = allFiles.Length;
                }));

                foreach (var file in allFiles)
                {
                    // The new path swaps the old-root text wherever it appears. For example,
                    // "C:\Old\P\x" with new folder "D:\New" becomes "D:\New\P\x".
                    var newfile = file.Replace(oldfolder, newfolder);
                    ChangeDataStoreMessage(string.Format(Properties.Resources.MessageCopyFile, file) + Environment.NewLine);

                    message = Properties.Resources.ErrorChangeDataStoreNotAccess;
                    // Each file is copied inside its own TryImpersonate scope.
                    using (SecureUser.TryImpersonate())
                        NavigatorHelper.FileCopySafety(file, newfile);

                    Dispatcher.Invoke(new Action(() => Progress.Value++));
                }

                Dispatcher.Invoke(new Action(() => Progress.Visibility = Visibility.Hidden));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                ChangeDataStoreMessage(message + Environment.NewLine);
                Dispatcher.Invoke(new Action(() => DataStorePrimary = oldfolder));
                return;
            }

            // Formatted before the root is switched, so the second argument is still the old root.
            ChangeDataStoreMessage(Environment.NewLine + 
                string.Format(Properties.Resources.MessageDataStoreMoved, newfolder, Analytic3DataPath.Root)
                + Environment.NewLine);
            try
            {
                var old = new DirectoryInfo(oldfolder);
                var newTest = Directory.GetFiles(newfolder, "*", SearchOption.AllDirectories);
                // The old tree is deleted only when the new folder holds at least one file. A
                // failed delete is reported, but the move still counts as done.
                if (newTest.Length != 0) old.Delete(true);
            }
            catch
            {
                ChangeDataStoreMessage(string.Format(Properties.Resources.ErrorDeleteOldDataStore,
                    Analytic3DataPath.Root,Environment.NewLine));
            }
            // The root is switched last, after the copy and the clean-up attempt.
            Analytic3DataPath.Root = newfolder;
        }

        /// <summary>
        /// Appends text to the output box on the UI thread. Pool-thread code calls it to report
        /// progress.
        /// </summary>
        private void ChangeDataStoreMessage(string message)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                Output.Text += message;
                Output.ScrollToEnd();
            }));
        }

        /// <summary>
        /// Asks for confirmation, then starts the tool with "/secure=false" and writes a journal
        /// entry. The flag is cleared at once, and the tool's own output may set it again.
        /// </summary>
        private void DataStoreLockOff(object sender, RoutedEventArgs e)
        {
            var res = MessageBox.Show(
                string.Format(Properties.Resources.AdminDataStoreSecureDisable, Analytic3DataPath.Root),
                _warningCaption,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);
            if (res != MessageBoxResult.Yes) return;

            DataStoreAction("/secure=false");
            GLPCommon.AddToSystemJournalForce(Properties.Resources.AdminDataStoreSecureLogging, JournalAction.RootAccessAllow);
            IsDataStoreLock = false;
        }

        /// <summary>
        /// Mirror of DataStoreLockOff, using "/secure=true" and the access-deny journal action.
        /// </summary>
        private void DataStoreLockOn(object sender, RoutedEventArgs e)
        {
            var res = MessageBox.Show(
                string.Format(Properties.Resources.AdminDataStoreSecureEnable, Analytic3DataPath.Root),
                _warningCaption,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);
            if (res != MessageBoxResult.Yes) return;

            DataStoreAction("/secure=true");
            GLPCommon.AddToSystemJournalForce(Properties.Resources.AdminDataStoreSecureLogging, JournalAction.RootAccessDeny);
            IsDataStoreLock = true;
        }

        /// <summary>
        /// Sends the entered password to the data-store tool through its "/pwd=" switch. The result
        /// shows up in the output box.
        /// </summary>
        private void PasswordApplyClick(object sender, RoutedEventArgs e)
        {
            var fileName = Path.Combine(NavigatorHelper.PathNavigator, "LocalDataStore.exe");
            // The whole argument is quoted so a password that contains spaces reaches the tool
            // as one argument.
            var cmd = "\"/pwd=" + SecureUserPassword.Password + "\"";
            ConsoleOutput(fileName, cmd);
        }

        /// <summary>
        /// Creates a directory symbolic link with cmd's "mklink /d", from
        /// Projects\SecondaryDataStore to the secondary store's Projects folder. Paths containing a
        /// quote are refused because they would break the quoted arguments.
        /// </summary>
        private void SecondaryDataStoreAddLink(object sender, RoutedEventArgs e)
        {
            var pathLink = Path.Combine(Analytic3DataPath.Projects, SecondaryDataStoreLink);
            var targetPath = Path.Combine(BrowserSettings.Instance.DataStoreSecondary, "Projects");
            if (pathLink.Contains("\"") || targetPath.Contains("\"")) return;
            var cmd = " /c mklink /d \"" + pathLink + "\" \"" + targetPath + "\"";

            var proc = new ProcessStartInfo("cmd.exe", cmd);
            proc.CreateNoWindow = true;
            proc.UseShellExecute = false;
            // Waiting for cmd to exit lets the check below see the new link. If Process.Start
            // returns null, the wait is skipped.
            Process.Start(proc)?.WaitForExit();

            IsSecondaryDataStoreLinked = CheckSecondaryDataStoreLink();
        }

        private void SecondaryDataStoreDeleteLink(object sender, RoutedEventArgs e)
        {
            var path = Path.Combine(Analytic3DataPath.Projects, SecondaryDataStoreLink);
            try
            {
                // A non-recursive delete. On a directory link it removes only the link. Any error
                // is shown in a message box and the flag stays as it was.
                Directory.Delete(path);
                IsSecondaryDataStoreLinked = CheckSecondaryDataStoreLink();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, String.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Set on the UI thread before the backup is queued, and read by SaveBackup on the pool
        /// thread.
        /// </summary>
        private bool _isFullBackup;

        /// <summary>
        /// Opens the button's context menu, where each item's Tag picks the backup kind.
        /// </summary>
        private void DataStoreBackupSaveClick(object sender, RoutedEventArgs e)
        {
            var senderTag = (Button)sender;
            if (senderTag.ContextMenu != null) senderTag.ContextMenu.IsOpen = true;
        }

        private void SaveBackupButtonClick(object sender, RoutedEventArgs e)
        {
            var senderTag = (MenuItem)sender;
            // A tag of "*" means a full backup. Any other tag leaves out the .chrx and .msdx
            // files.
            _isFullBackup = senderTag.Tag.ToString() == "*";

            if (!Directory.Exists(NavigatorHelper.PathBackup))
                Directory.CreateDirectory(NavigatorHelper.PathBackup);

            // Path.Combine with one argument returns it unchanged, so this is just the timestamped
            // default file name.
            var fileExt = Path.Combine(string.Format("Backup {0:yyyy-MM-dd HH-mm-ss}", DateTime.Now));

            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                InitialDirectory = NavigatorHelper.PathBackup,
                FileName = fileExt,
                Filter = "Backup files (.dat)|*.dat"
            };

            var resDialog = dialog.ShowDialog();
            // A cancelled dialog returns null, which fails the "true" test.
            if (resDialog != true) return;
            var selectedFilePath = dialog.FileName;

            ThreadPool.QueueUserWorkItem(w => SaveBackup(selectedFilePath));
        }

        /// <summary>
        /// Each entry pairs a folder under PathDataSettings with a search pattern. Missing folders
        /// are skipped, and matches from all subfolders are collected in list order.
        /// </summary>
        private static IEnumerable<string> GetSettingsCollection()
        {
            var listSettings = new List<string>();
            var directoriesToScan = new List<string[]>
            {
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "Analytic30"), "*.*" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "Analytic31"), "*.xml" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, @"Welnovel.Panel.UI\Profiles"), "*.*" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, @"Welnovel.Panel.UI\ServiceOperations"), "*.*" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, @"Logs\Welnovel.Panel.Scheduler.Log"), "*.*" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "Licenses"), "*.*" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "Panels"), "*.xml" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "Browser"), "*.*" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "CommonSettingsLibrary"), "*.xml" },

                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "NaturalGas 2.0"), "*.*" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "Energy"), "*.*" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "Energetic 3"), "*.*" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "DHA"), "*.ini" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "Gasoline"), "*.ini" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "Distillation"), "*.*" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "Distillation7169"), "*.*" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "LiquefiedGas"), "*.ini" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "PanelsManager"), "*.xml" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "SpectrumLab"), "*.xml" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "Tuner"), "*.xml" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "Validation"), "*.*" },
                new [] { Path.Combine(NavigatorHelper.PathDataSettings, "AS2Mscheduler"), "*.*" },
            };

            foreach (var item in directoriesToScan)
            {
                var directory = item[0];
                var searchPattern = item[1];
                if (!Directory.Exists(directory)) continue;

                var findFiles = Directory.GetFiles(directory, searchPattern, SearchOption.AllDirectories);
                listSettings.AddRange(findFiles);
            }

            return listSettings;
        }

        /// <summary>
        /// Works in two phases. It first copies the settings files into the store's Settings
        /// folder, then adds each store file to the backup file by running the tool at PathRar once
        /// per file. Progress and status are posted to the UI thread throughout.
        /// </summary>
        private void SaveBackup(string fileName)
        {
            var settingsCollection = GetSettingsCollection();
            Dispatcher.Invoke(new Action(() =>
            {
                ProgressStatus.Visibility = Visibility.Visible;
                ProgressStatus.Text = Properties.Resources.AdminBackupSaveSettings;
            }));

            foreach (var settingsFile in settingsCollection)
            {
                // Swaps the PathDataSettings prefix for "<Root>\Settings\", so each settings file
                // is packed with the store. CopySettingsFromDataStore moves it back after a
                // restore.
                var relativeSettingsFilePath = settingsFile.Replace(NavigatorHelper.PathDataSettings,
                    Path.Combine(Analytic3DataPath.Root ,"Settings\\"));
                using (SecureUser.TryImpersonate())
                    NavigatorHelper.FileCopySafety(settingsFile, relativeSettingsFilePath);
            }

            // Listed after the settings copy, so the new Settings copies are packed too.
            var allFiles = Directory.GetFiles(Analytic3DataPath.Root, "*.*", SearchOption.AllDirectories);
            Dispatcher.Invoke(new Action(() =>
            {
                ProgressStatus.Visibility = Visibility.Visible;
                Progress.Visibility = Visibility.Visible;
                Progress.Value = 0;
                Progress.Maximum = allFiles.Count();
            }));

            foreach (var file in allFiles)
            {
                // Substring tests on the whole path. A folder named with ".old" also excludes
                // everything inside it. Skipped files still advance the bar, so it ends at its
                // maximum.
                if (file.Contains(".old") || file.Contains(".delete"))
                {
                    Dispatcher.Invoke(new Action(() => Progress.Value++));
                    continue;
                }
                if (!_isFullBackup)
                {
                    if (file.Contains(".chrx") || file.Contains(".msdx"))
                    {
                        Dispatcher.Invoke(new Action(() => Progress.Value++));
                        continue;
                    }
                }

                // Paths are made relative to the root, and the tool's working directory is the
                // root. This stores entries as, e.g., "Projects\A\x.xml".
                var relativePath = file.Replace(Analytic3DataPath.Root + "\\", "");
                // The "a" command names the chosen backup file and one relative path. The loop
                // waits for each run before starting the next.
                var arguments = $"a \"{fileName}\" \"{relativePath}\"";
                var rar = new Process
                {
                    StartInfo =
                    {
                        FileName = NavigatorHelper.PathRar,
                        Arguments = arguments,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WorkingDirectory = Analytic3DataPath.Root
                    }
                };
                rar.Start();
                rar.WaitForExit();
                
                Dispatcher.Invoke(new Action(() =>
                {
                    ProgressStatus.Text = string.Format(Properties.Resources.AdminBackupPackingFile, file);
                    Progress.Value++;
                }));
            }
            Dispatcher.Invoke(new Action(() =>
            {
                ProgressStatus.Text = Properties.Resources.AdminBackupCompleted;
                Progress.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// Asks for a backup file and starts the tool with "x -y", targeting the store root. The
        /// catch covers only failures while starting it. The later settings copy-back is triggered
        /// by the tool's completion line.
        /// </summary>
        private void RestoreBackupClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { InitialDirectory = NavigatorHelper.PathBackup };
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            var selectedFilePath = dialog.FileName;
            var arguments = $"x -y \"{selectedFilePath}\" \"{Analytic3DataPath.Root}\"";

            try
            {
                GetProgressFromConsoleOutput(NavigatorHelper.PathRar, arguments);
            }
            catch
            {
                StaticLog.LogError("Admin | RestoreBackup | ConsoleOutput");
            }
        }

        /// <summary>
        /// Runs on the UI thread from the restore output handler. It moves every file from
        /// "&lt;Root&gt;\Settings" back under PathDataSettings, then deletes the folder. If that
        /// folder is absent, GetFiles throws.
        /// </summary>
        private void CopySettingsFromDataStore()
        {
            var settingsPath = Path.Combine(Analytic3DataPath.Root, "Settings");
            var settingsFiles = Directory.GetFiles(settingsPath, "*.*", SearchOption.AllDirectories);
            foreach (var file in settingsFiles)
            {
                var destFile = file.Replace(settingsPath, NavigatorHelper.PathDataSettings);
                using (SecureUser.TryImpersonate())
                {
                    NavigatorHelper.FileCopySafety(file, destFile);
                    // Each source is deleted right after its copy, inside the same TryImpersonate
                    // scope.
                    File.Delete(file);
                }
            }
            using (SecureUser.TryImpersonate())
                Directory.Delete(settingsPath, true);

            ProgressStatus.Visibility = Visibility.Hidden;
            Progress.Visibility = Visibility.Hidden;

            MessageBox.Show(Properties.Resources.AdminBackupRestoreCompleted);
        }

        private bool CheckSecondaryDataStoreLink()
        {
            // True when the link name exists as a directory, whether it is a real link or a plain
            // folder.
            return Directory.Exists(Path.Combine(Analytic3DataPath.Projects, SecondaryDataStoreLink));
        }

        /// <summary>
        /// Only updates the bound folder. Nothing is applied until AuditTrailActionClick.
        /// </summary>
        private void AuditTrailSelectorClick(object sender, RoutedEventArgs e)
        {
            var dialog = new FolderBrowserDialog
                {
                    Description = Properties.Resources.AdminSelectAuditFolder,
                    RootFolder = Environment.SpecialFolder.MyComputer
                };

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || string.IsNullOrEmpty(dialog.SelectedPath))
                return;

            AuditRootFolder = dialog.SelectedPath;
        }

        /// <summary>
        /// Follows one of three paths. Before GLP setup it runs the activator elevated and restarts
        /// elevated. For a folder without a colon it confirms, checks that the folder exists and is
        /// secured, then sets GLPCommon.RootFolder itself and restarts. Otherwise it confirms a
        /// create or a move and passes "/audit=&lt;folder&gt;" to the data-store tool.
        /// </summary>
        private void AuditTrailActionClick(object sender, RoutedEventArgs e)
        {
            if (!GLPCommon.Settings.IsGLPSetuped)
            {
                var pathActivator = Path.Combine(Path.GetDirectoryName(Application.ResourceAssembly.Location),
                    "Welnovel.GLPActivator.exe");
                // Without the activator file, the code falls through to the normal checks even
                // though setup is not done.
                if (File.Exists(pathActivator))
                {
                    var process = new Process
                    {
                        StartInfo =
                        {
                            FileName = pathActivator,
                            Verb = "runas"
                        }

                    };
                    process.Start();
                    process.WaitForExit();
                    // The restart is requested with "runas" after the activator has exited.
                    NavigatorHelper.Restart("/admin", "runas");
                    return;
                }
            }

            if (AuditRootFolder == GLPCommon.RootFolder) return;

            // With no accounts, choosing OK on the warning returns, so audit work needs at least
            // one account.
            if (AccountManager.Instance.Accounts.Count < 1)
                if (MessageBox.Show(Properties.Resources.MessageCreateAccount,
                                    _warningCaption,
                                    MessageBoxButton.OK, MessageBoxImage.Warning) == MessageBoxResult.OK) return;

            if (!AuditRootFolder.Contains(":")) // Root selected for audit trail and then remote (Maybe UNC (\\\\) or normal computer name \\)
            {
                if (MessageBox.Show(string.Format(Properties.Resources.MessageAuditFolderDoNotMove, AuditRootFolder),
                        _warningCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning) !=
                    MessageBoxResult.Yes)
                    return;

                // A missing remote folder offers to open the remote data-store manual, reusing the
                // cached manuals page.
                if (!Directory.Exists(AuditRootFolder))
                {
                    if (MessageBox.Show(string.Format(Properties.Resources.ErrorAuditTrailNotExists, AuditRootFolder)
                            , _warningCaption, MessageBoxButton.YesNo, MessageBoxImage.Stop) != MessageBoxResult.Yes)
                        return;

                    var docPath = NavigatorHelper.GetDocPath("instruction_set_remote_datastore");

                    if (NavigatorHelper.Manuals == null)
                        NavigatorHelper.Manuals = new PageManuals(docPath);

                    if (NavigationService != null)
                        NavigationService.Navigate(NavigatorHelper.Manuals);

                    return;
                }
                // A remote folder that is not secured is refused the same way, with its own
                // message.
                if (!NavigatorHelper.CheckFolderSecure(AuditRootFolder))
                {
                    if (MessageBox.Show(string.Format(Properties.Resources.ErrorAuditTrailNotSecured, AuditRootFolder),
                            _warningCaption, MessageBoxButton.YesNo, MessageBoxImage.Stop) != MessageBoxResult.Yes)
                        return;

                    var docPath = NavigatorHelper.GetDocPath("instruction_set_remote_datastore");

                    if (NavigatorHelper.Manuals == null)
                        NavigatorHelper.Manuals = new PageManuals(docPath);

                    if (NavigationService != null)
                        NavigationService.Navigate(NavigatorHelper.Manuals);

                    return;
                }
                // Remote folders bypass the tool. The root is set here and the application
                // restarts on the admin page.
                GLPCommon.RootFolder = AuditRootFolder;
                NavigatorHelper.Restart("/admin");
                return;
            }
            // An empty root means a first activation, so the request text differs from the move
            // text below.
            if (string.IsNullOrEmpty(GLPCommon.RootFolder))
                if (MessageBox.Show(Properties.Resources.MessageAuditActivationRequest, _warningCaption
                    , MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    return;

            if (!string.IsNullOrEmpty(GLPCommon.RootFolder))
                if (MessageBox.Show(
                        string.Format(Properties.Resources.MessageAuditFolderMoveRequest, GLPCommon.RootFolder, AuditRootFolder),
                        _warningCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    return;

            // The switch is quoted so a folder with spaces reaches the tool as one argument. The
            // tool's "Audit trail moved/created" line triggers the restart in ConsoleOutput.
            DataStoreAction(String.Format("\"/audit={0}\"", AuditRootFolder));
        }

        private void ToAuditPage(object sender, RoutedEventArgs e)
        {
            // The audit page is created once and cached in NavigatorHelper, then opened on its
            // audit-trail tab.
            if (NavigatorHelper.Audit == null)
                NavigatorHelper.Audit = new PageAudit();
            NavigatorHelper.Audit.TabAuditTrail.IsSelected = true;
            if (NavigationService != null)
                NavigationService.Navigate(NavigatorHelper.Audit);
        }

        private void StartAccountManager(object sender, RoutedEventArgs e)
        {
            // Starts the account manager from the PathNavigator folder.
            Process.Start(Path.Combine(NavigatorHelper.PathNavigator, "Welnovel.Account.Manager.exe"));
        }

        /// <summary>
        /// Copies top-level PQ*.xps reports into a folder named by each file's creation date. For
        /// example, "...\Reports\PQ1.xps" goes to "...\Reports\PQ &lt;yyyy-MM-dd&gt;\PQ1.xps".
        /// Originals stay in place, and any error ends the loop silently.
        /// </summary>
        private static void ReplaceOldPqReports()
        {
            try
            {
                var files = Directory.GetFiles(Analytic3DataPath.Reports, "PQ*.xps", SearchOption.TopDirectoryOnly);
                foreach (var file in files)
                {
                    // Replace hits every "\Reports" in the path, not only the final folder.
                    var toPath = file.Replace(@"\Reports", $@"\Reports\PQ {File.GetCreationTime(file):yyyy-MM-dd}");
                    
                    var directoryName = Path.GetDirectoryName(toPath);
                    if (directoryName is null) continue;
                    
                    using (SecureUser.TryImpersonate())
                    {
                        if (!Directory.Exists(directoryName)) Directory.CreateDirectory(directoryName);
                        
                        NavigatorHelper.FileCopySafety(file, toPath);
                    }
                }
            }
            catch 
            {
                // ignored
            }
        }

        private void OpenCertificateClick(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.GetDocPath("certificates"));
        }

        private void StartValidationClick(object sender, RoutedEventArgs e)
        {
            NavigatorHelper.StartInWorkingDir(NavigatorHelper.PathValidation);
        }

        /// <summary>
        /// Requires a language-specific PQ folder, an active user and that user's certificate. It
        /// copies the folder's Settings and Data trees over the live settings and the data root,
        /// refiles old PQ reports, then starts the emulator with the PQ-TEST config and Panel with
        /// the PQ-TEST profile id.
        /// </summary>
        private void StartAutoValidationClick(object sender, RoutedEventArgs e)
        {
            var lang = NavigatorHelper.Lang;

            var destRoot = Path.Combine(NavigatorHelper.PathPerformanceQualification, lang);
            // A missing PQ folder for the current language ends the method without a message.
            if (!Directory.Exists(destRoot)) return;
            var user = AccountManager.Instance.Active;
            if (user == null)
            {
                MessageBox.Show(Properties.Resources.ErrorStartPqNotUser,
                    this._warningCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return;
            }

            if (!user.HasCertificate)
            {
                var message = string.Format(Properties.Resources.ErrorStartPqNotCertificate, user.Name);
                MessageBox.Show(message,
                    this._warningCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return;
            }

            try
            {
                foreach (var destFile in Directory.GetFiles(destRoot, "*", SearchOption.AllDirectories))
                {
                    // Routing example: "<root>\Settings\a.xml" goes under PathDataSettings and
                    // "<root>\Data\P\b.chrx" goes under the data root. Any file under a
                    // "\Settings\" segment is treated as settings.
                    var actualDest = destFile.Contains(@"\Settings\")
                        ? destFile.Replace(Path.Combine(destRoot, "Settings"), NavigatorHelper.PathDataSettings)
                        : destFile.Replace(Path.Combine(destRoot, "Data"), Analytic3DataPath.Root);
                    using (SecureUser.TryImpersonate())
                        NavigatorHelper.FileCopySafety(destFile, actualDest);
                }

                ReplaceOldPqReports();

                // GCEmulator
                var vccPath = Path.Combine(NavigatorHelper.PathDataSettings, @"GcEmulator\vcc", lang, "PQ-TEST.vcc");
                // With no PQ-TEST config for this language, nothing is started.
                if (string.IsNullOrEmpty(vccPath) || !File.Exists(vccPath)) return;

                // Takes the first profile file whose path contains "PQ-TEST".
                var profileFile =
                    Directory.GetFiles(Path.Combine(NavigatorHelper.PathDataPanel20, "Profiles"))
                             .FirstOrDefault(f => f.Contains("PQ-TEST"));

                if (profileFile == null) return;

                // Reads the first ProfileId element's text. If it is missing or empty, neither
                // program starts.
                var profileMatch = Regex.Match(File.ReadAllText(profileFile), "<ProfileId>(.*?)</ProfileId>");
                var profileId = profileMatch.Success ? profileMatch.Groups[1].Value : string.Empty;
                if (string.IsNullOrEmpty(profileId)) return;
                // The emulator starts first, then Panel with "Profile=<id>". Neither start waits.
                Process.Start(Path.Combine(NavigatorHelper.PathAppWelnovel, @"GCEmulator 1.0\GcEmulator.exe"), "Config=\"" + vccPath + "\"");
                Process.Start(NavigatorHelper.PathPanel20, "Profile=" + profileId);
            }
            catch
            {
                StaticLog.LogError("PageAdmin | AutoQualificationRun");
            }
        }

        private void StartMd5SumClick(object sender, RoutedEventArgs e)
        {
            Process.Start(NavigatorHelper.PathMd5Summer);
        }

        private void StartCheckupEvolClick(object sender, RoutedEventArgs e)
        {
            Process.Start(Path.Combine(NavigatorHelper.PathNavigator, @"utils\SGE-Welnovel eVol XR.exe"));
        }


        private void BackClick(object sender, RoutedEventArgs e)
        {
            // Each visit creates a new start page instead of going back in the journal.
            if (NavigationService != null)
                NavigationService.Navigate(new PageStart());
        }

        /// <summary>
        /// Reuses the cached manuals page and calls OpenDocument on every visit, so a page cached
        /// with another document still shows the admin help.
        /// </summary>
        private void HelpClick(object sender, RoutedEventArgs e)
        {
            if (NavigationService == null) return;
            var docPath = NavigatorHelper.GetDocPathByHelpId("navigator_admin");

            if (NavigatorHelper.Manuals == null)
                NavigatorHelper.Manuals = new PageManuals(docPath);

            NavigationService.Navigate(NavigatorHelper.Manuals);
            NavigatorHelper.Manuals.OpenDocument(docPath);
        }

        /// <summary>
        /// Builds a "RemoteDataStoreUtils" folder in the picked location. It holds the batch script
        /// from resources, the library assemblies, the data-store tool and the remote-setup
        /// instruction, and the folder is opened when done. Any failure shows one generic error.
        /// </summary>
        private void BuildRemoteDataStoreUtils(object sender, RoutedEventArgs e)
        {
            var dialog = new FolderBrowserDialog
                {
                    Description = Properties.Resources.AdminSelectPathForDataStoreUtils,
                    RootFolder = Environment.SpecialFolder.MyComputer
                };
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

            var folderWelnovel = Path.Combine(dialog.SelectedPath, "RemoteDataStoreUtils");
            try
            {
                if (!Directory.Exists(folderWelnovel)) Directory.CreateDirectory(folderWelnovel);
                var scriptModules = Properties.Resources.SetRemoteDataStore;
                // The script text comes straight from the resource string and overwrites any
                // earlier copy.
                File.WriteAllText(Path.Combine(folderWelnovel, "SetRemoteDataStore.bat"), scriptModules);

                NavigatorHelper.FileCopySafety(Path.Combine(NavigatorHelper.PathAppWelnovel, @"Browser\Welnovel.Account.dll"), Path.Combine(folderWelnovel, "Welnovel.Account.dll"));
                NavigatorHelper.FileCopySafety(Path.Combine(NavigatorHelper.PathAppWelnovel, @"Browser\Welnovel.Chromatogram.Manager.dll"), Path.Combine(folderWelnovel, "Welnovel.Chromatogram.Manager.dll"));
                NavigatorHelper.FileCopySafety(Path.Combine(NavigatorHelper.PathAppWelnovel, @"Browser\Welnovel.Chromatogram.Model.dll"), Path.Combine(folderWelnovel, "Welnovel.Chromatogram.Model.dll"));
                NavigatorHelper.FileCopySafety(Path.Combine(NavigatorHelper.PathAppWelnovel, @"Browser\Welnovel.CommonSettingsLibrary.dll"), Path.Combine(folderWelnovel, "Welnovel.CommonSettingsLibrary.dll"));
                NavigatorHelper.FileCopySafety(Path.Combine(NavigatorHelper.PathAppWelnovel, @"Browser\Welnovel.GLPLibrary.dll"), Path.Combine(folderWelnovel, "Welnovel.GLPLibrary.dll"));
                NavigatorHelper.FileCopySafety(Path.Combine(NavigatorHelper.PathAppWelnovel, @"Browser\LocalDataStore.exe"), Path.Combine(folderWelnovel, "LocalDataStore.exe"));
                var xpsFilePath = Path.Combine(NavigatorHelper.PathDataBrowser,
                    NavigatorHelper.GetDocPath("instruction_set_remote_datastore_pdf"));
                // The instruction file is copied only when its path is non-empty.
                if (!string.IsNullOrEmpty(xpsFilePath)) NavigatorHelper.FileCopySafety(xpsFilePath, Path.Combine(folderWelnovel, Path.GetFileName(xpsFilePath)));

                NavigatorHelper.ShowFile(folderWelnovel);
            }
            catch
            {
                MessageBox.Show(Properties.Resources.ErrorCreateDataStoreUtils);
            }
        }

        private void SystemControlNetworkClick(object sender, RoutedEventArgs e)
        {
            // Opens the network connections control panel.
            Process.Start("control.exe", "NCPA.CPL");
        }

        private void SystemControlComputerClick(object sender, RoutedEventArgs e)
        {
            // Opens Device Manager.
            Process.Start("devmgmt.msc");
        }

        private void SystemControlRegeditClick(object sender, RoutedEventArgs e)
        {
            // Starts the registry editor from a fixed path.
            Process.Start(@"C:\Windows\regedit.exe");
        }

        #region OnPropertyChanged

        /// <summary> 
        /// Событие изменения свойства
        /// </summary> 
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> 
        /// Уведомление об изменении поля объекта 
        /// </summary> 
        /// <param name="propertyName"></param> 
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Notifies bindings with the given property name. It does nothing when no handler is
            // attached.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion OnPropertyChanged
    }

    /// <summary>
    /// Escapes text for use inside XAML element content, as in the hash report rows.
    /// </summary>
    public static class StringExt
    {
        public static string SafeXamlChar(this string errorMessage)
        {
            // The ampersand is escaped first so the "&" in "&gt;" and "&lt;" is not escaped again.
            // For example, "a<b&c" becomes "a&lt;b&amp;c". Quotes are left unchanged.
            return errorMessage.Replace("&", "&amp;").
                                Replace(">", "&gt;").
                                Replace("<", "&lt;");
        }
    }
}
