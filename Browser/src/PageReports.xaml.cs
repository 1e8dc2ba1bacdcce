/*
 * Lists the folders and files of one report directory in a grid, lets the user filter them by
 * creation date, previews XPS files in a document viewer and HTML files in a hosted WinForms
 * browser, and offers commands to sign, print, open, add, delete and create folders.
 * ReportLocation picks the directory, CreateReportsList rebuilds the shared Reports collection
 * from disk, and ReportsGrid shows either that collection or a filtered copy of it. Selecting a
 * row loads a preview, and opening a folder changes ReportLocation and rebuilds the list. A file
 * watcher on the reports root feeds a one-second debounce timer, which rebuilds the list on the UI
 * thread. Property setters raise PropertyChanged so the view's bindings follow.
 */
namespace Browser
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Xps.Packaging;
    using Microsoft.Win32;
    using Welnovel.Account;
    using Welnovel.Chromatogram.Manager;
    using Welnovel.Chromatogram.Model.Helpers;
    using Welnovel.Analytic31.CommonClasses;

    /// <summary>
    /// Класс, отвечающий за отображение отчетов в Навигаторе.
    /// </summary>
    public partial class PageReports : INotifyPropertyChanged
    {
        /// <summary>
        /// WebBrowser для отображения печатной формы отчета
        /// </summary>
        public System.Windows.Forms.WebBrowser WBrowser;

        /// <summary>
        /// Rebuilt in place by CreateReportsList (Clear, then Add), so the same instance stays
        /// bound; while the date filter is on, the grid shows a separate filtered copy instead.
        /// </summary>
        private ObservableCollection<Report> _reports;
        private Report _selectedReport;

        /// <summary>
        /// One-shot debounce timer for file-system events, guarded by lock(this); OnChanged creates
        /// it and its own callback disposes it.
        /// </summary>
        private Timer _timer;
        private string _reportLocation;
        private bool _isNewFolder;
        private bool _isShowTemplates;
        public ObservableCollection<Report> Reports
        {
            get { return _reports; }
            set
            {
                _reports = value;
                OnPropertyChanged("Reports");
            }
        }

        public Report SelectedReport
        {
            get { return _selectedReport; }
            set
            {
                _selectedReport = value;
                OnPropertyChanged("SelectedReport");
            }
        }

        public string ReportLocation
        {
            get { return _reportLocation; }
            set
            {
                _reportLocation = value;
                OnPropertyChanged("ReportLocation");
            }
        }
        
        public bool IsNewFolder
        {
            get { return _isNewFolder; }
            set
            {
                _isNewFolder = value;
                OnPropertyChanged("IsNewFolder");
            }
        }

        public bool IsShowTemplates
        {
            get { return _isShowTemplates; }
            set
            {
                _isShowTemplates = value;
                OnPropertyChanged("IsShowTemplates");
                // Switching mode moves to the root of the templates or reports tree and turns the
                // date filter off, which points the grid back at Reports; the list is then rebuilt
                // for the new root.
                ReportLocation = _isShowTemplates ? Analytic3DataPath.Templates : Analytic3DataPath.Reports;
                IsFilterByDate = false;
                CreateReportsList();
            }
        }

        private bool _isFilterByDate;

        public bool IsFilterByDate
        {
            get { return _isFilterByDate; }
            set
            {
                // The filtered copy is a snapshot; it is rebuilt only here, on date changes and in
                // CreateReportsList, so later changes to Reports do not appear in it on their own.
                _isFilterByDate = value;
                if (_isFilterByDate)
                    FilterByDate();
                else
                    ReportsGrid.ItemsSource = Reports;
                OnPropertyChanged("IsFilterByDate");
            }
        }

        #region Инициализация

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="path">Путь открытия окна</param>
        public PageReports(string path = "")
        {
            // The setter of IsShowTemplates is not run here, so the page starts in reports mode
            // unless the given path points elsewhere.
            InitializeComponent();
            WBrowser = new System.Windows.Forms.WebBrowser();
            GraphHost.Child = this.WBrowser;
            // Must exist before CreateReportsList, which clears and fills this collection.
            this.Reports = new ObservableCollection<Report>();

            // The path is taken as a file path, so its containing directory is listed; e.g.
            // ...\Reports\Batch\r1.xps opens the Batch folder.
            ReportLocation = !string.IsNullOrEmpty(path)
                                 ? System.IO.Path.GetDirectoryName(path)
                                 : Analytic3DataPath.Reports;

            CreateReportsList();
            // The default filter range is the last month up to now; it has no effect until the
            // filter is switched on.
            DateFilterFrom.SelectedDate = DateTime.Now.AddMonths(-1);
            DateFilterTo.SelectedDate = DateTime.Now;
            // Only the reports root is watched, so changes made in the templates tree do not
            // trigger a refresh.
            WatchReports();
        }

        private void WatchReports()
        {
            try
            {
                // Watches names, folder names, write and access times in every subfolder, so
                // merely reading a file there can also schedule a refresh.
                var watcher = new FileSystemWatcher
                {
                    Path = Analytic3DataPath.Reports,
                    IncludeSubdirectories = true,
                    NotifyFilter =
                        NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite |
                        NotifyFilters.LastAccess,
                    Filter = "*.*"
                };

                watcher.Changed += OnChanged;
                watcher.Created += OnChanged;
                watcher.Deleted += OnChanged;
                watcher.Renamed += OnChanged;

                watcher.EnableRaisingEvents = true;
            }
            catch
            {
                // A failure here is only logged; the page still works, but without automatic
                // refresh.
                StaticLog.LogError("PageReports | WatchReports");
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread for every watcher event. Each event pushes the one-shot
        /// timer back to 1000 ms with no period, so a burst collapses into one rebuild; e.g. events
        /// at 0, 300 and 700 ms give a single rebuild at about 1700 ms.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            lock (this)
            {
                // The timer is created with no due time and is armed only by the Change call
                // below.
                if (_timer == null)
                    _timer = new Timer(
                        s =>
                        {
                            lock (this)
                            {
                                // Cleared under the same lock, so an event arriving after this
                                // point creates a fresh timer instead of re-arming the disposed
                                // one.
                                _timer.Dispose();
                                _timer = null;
                            }
                            // The rebuild touches the bound collection and UI resources, so it is
                            // marshalled to the UI thread; Invoke blocks this timer thread until
                            // the rebuild finishes.
                            this.Dispatcher.Invoke(new Action(CreateReportsList));
                        });
                _timer.Change(1000, 0);
            }
        }

        #endregion Инициализация

        #region Обработка событий

        /// <summary>
        /// Rebuilds Reports from ReportLocation in a fixed order: an optional ".." row with Index
        /// -1, then subfolders, then files, indexed from 0 in that order. Any exception is only
        /// logged, which can leave the list partly filled.
        /// </summary>
        public void CreateReportsList()
        {
            try
            {
                Reports.Clear();
                string path = ReportLocation;
                // The root of the current mode; the ".." row is added only below that root.
                string pathCheck = IsShowTemplates ? Analytic3DataPath.Templates : Analytic3DataPath.Reports;

                // A missing directory leaves the list empty, because it was already cleared.
                if (!Directory.Exists(path))
                    return;
                
                // The comparison ignores case, so C:\data\reports counts as the same root as
                // C:\Data\Reports and gets no ".." row.
                if (!path.ToLower().Equals(pathCheck.ToLower()))
                {
                    var report = new Report
                    {
                        Index = -1,
                        Name = "..",
                        Path = Path.GetDirectoryName(path),
                        Type = Browser.Properties.Resources.ReportsFolder,
                        Icon = (Brush)TryFindResource("IconFolder"),
                        IsDir = true,
                        DateCreationStr = ""
                    };
                    Reports.Add(report);
                }

                int index = 0;

                //папки
                var directories = Directory.GetDirectories(path);
                foreach (string folder in directories)
                {
                    // The test is on the full path, not only the folder name, so every folder
                    // whose path contains ".files" anywhere is skipped.
                    if (folder.Contains(".files"))
                        continue;

                    // Folders keep a creation date for the date filter but show an empty date
                    // string.
                    DateTime dt = GetReportDate(folder, true);
                    var report = new Report
                    {
                        Index = index,
                        Name = Path.GetFileName(folder),
                        Path = folder,
                        Type = Browser.Properties.Resources.ReportsFolder,
                        DateCreation = dt,
                        DateCreationStr = "",
                        Icon = (Brush)TryFindResource("IconFolder"),
                        IsDir = true
                    };
                    Reports.Add(report);
                    index += 1;
                }

                //файлы
                var files = Directory.GetFiles(path);
                foreach (string file in files)
                {
                    // For .xlsx files this helper result is replaced below by the outcome of the
                    // package check.
                    string signature = NavigatorHelper.SignatureInfo(file);
                    bool isPackage = false;
                    bool isMd5OfPackage = false;
                    // If Open succeeds but the check throws, IsProtected ends up true and
                    // IsHashCorrect false, and the helper signature stays; if Open throws, both
                    // flags stay false.
                    if (file.Contains(".xlsx"))
                    {
                        try
                        {
                            Package package = Package.Open(file);
                            isPackage = true;
                            isMd5OfPackage = package.Verify();//проверяет корректность инфрмации XLSX, т.е. правильность хэш суммы
                            signature = isMd5OfPackage ? Browser.Properties.Resources.ReportSigned : Browser.Properties.Resources.ReportNotSigned;
                            package.Close();
                        }
                        catch
                        {
                            StaticLog.LogError("PageReports | CreateReportsList | Проверка подписи XLSX");
                        }
                    }

                    // E.g. "run.xps" gives "XPS"; a file with no extension gives an empty type.
                    string t = Path.GetExtension(file).Replace(".", "").ToUpper();
                    DateTime dt = GetReportDate(file, true);
                    // The checksum reads every file again on each rebuild. The icon key is
                    // "IconFile" plus the extension, e.g. "IconFile.xps"; when no such resource
                    // exists, TryFindResource yields null and the row has no icon.
                    var report = new Report
                    {
                        Index = index,
                        Name = Path.GetFileNameWithoutExtension(file),
                        Path = file,
                        Type = t,
                        Signature = signature,
                        Hash = NavigatorHelper.CalcMd5Checksum(file),
                        IsProtected = isPackage,
                        IsHashCorrect = isMd5OfPackage,
                        DateCreation = dt,
                        DateCreationStr = dt.ToString("yyyy.MM.dd HH:mm:ss"),
                        Icon = (Brush)TryFindResource("IconFile" + Path.GetExtension(file)),
                        IsDir = false
                    };
                    Reports.Add(report);
                    index += 1;
                }

                // Assigns the same value again so that PropertyChanged fires once the rebuild has
                // finished.
                ReportLocation = path;
                // The grid may still hold a copy filtered from the old list, so the filter is
                // applied again to the new one.
                if (IsFilterByDate)
                    FilterByDate();
            }
            catch
            {
                //Возможно удалили директорию открытую в отладчике.
                StaticLog.LogError("PageReports | CreateReportsList");
            }
        }

        /// <summary>
        /// Callers here always pass true, so the creation time is used; false would give the last
        /// access time.
        /// </summary>
        private static DateTime GetReportDate(string file, bool isDateCreation)
        {
            var fileInfo = new FileInfo(file);
            return isDateCreation ? fileInfo.CreationTime : fileInfo.LastAccessTime;
        }

        /// <summary>
        /// Keeps the ".." row plus items created from the From date through the end of the To day,
        /// since the upper bound is the To date plus one day; e.g. To showing the 10th lets items
        /// through up to midnight at the start of the 11th. If From has no date, the lifted
        /// comparison is false and only ".." remains. To is parsed from its text with the current
        /// culture, so empty or unparsable text throws.
        /// </summary>
        private void FilterByDate()
        {
            ReportsGrid.ItemsSource =
                new ObservableCollection<Report>(Reports.Where(
                    p =>
                        (p.IsDir && p.Name == "..") ||
                        (p.DateCreation >= DateFilterFrom.SelectedDate &&
                         p.DateCreation <= DateTime.Parse(DateFilterTo.Text).AddDays(1))));
        }

        private void DateFilterSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsChecked can also be null; only an explicit false skips the filter.
            if (CheckFilterByDate.IsChecked == false) 
                return;
            try
            {
                FilterByDate();
            }
            catch
            {
                // Parse errors from the To box land here and leave the previous grid source in
                // place.
                StaticLog.LogError("PageReports | DateFilterSelectedDateChanged");
            }
        }

        /// <summary>
        /// Keeps an existing selection when the grid reloads; only when nothing was selected does
        /// it move focus to the first row.
        /// </summary>
        private void ReportsGridLoaded(object sender, RoutedEventArgs e)
        {
            var curitem = SelectedReport;
            SelectedReport = curitem ?? Reports.FirstOrDefault();

            if (curitem == null)
            {
                ForceFocus(true);
            }
        }

        private void SignXpsReportClick(object sender, RoutedEventArgs e)
        {
            // Signing needs an active account that holds a non-empty certificate; each failed
            // check shows a message and stops before touching any file.
            if (AccountManager.Instance.Active == null)
            {
                MessageBox.Show(Browser.Properties.Resources.MessageUserNotSelected);
                return;
            }

            if (AccountManager.Instance.Active.Certificate.Length == 0)
            {
                MessageBox.Show(Browser.Properties.Resources.MessageUserDoesNotHaveCertificate);
                return;
            }

            // Every selected row is handled in turn: folders, missing paths and files whose
            // extension is not exactly ".xps" in lower case are skipped, and a failed signature
            // shows an error but does not stop the loop.
            foreach (Report item in ReportsGrid.SelectedItems)
            {
                string file = item.Path;

                if (!File.Exists(file))
                    continue;

                if (Path.GetExtension(file) != ".xps")
                    continue;

                try
                {
                    NavigatorHelper.SignXpsDocument(file);
                }
                catch
                {
                    MessageBox.Show(Browser.Properties.Resources.ReportsErrorSign, "", MessageBoxButton.OK,
                                MessageBoxImage.Error);
                }
            }

            // Rebuilds the list so that the signature column shows the new state.
            CreateReportsList();
        }

        /// <summary>
        /// With isCreateReportsList set, first lists the file's folder and then previews the file.
        /// The type is chosen by substring, so ".htm" also matches ".html"; any other type leaves
        /// both viewers as they were.
        /// </summary>
        public void LoadReportToViewer(string path, bool isCreateReportsList = false)
        {
            if (isCreateReportsList)
            {
                ReportLocation = System.IO.Path.GetDirectoryName(path);
                CreateReportsList();
            }
            
            if (path.Contains(".xps"))
            {
                var xps = new XpsDocument(path, FileAccess.Read);
                FixedDocumentSequence fs = xps.GetFixedDocumentSequence();
                // A package with no document sequence leaves both viewers unchanged.
                if (fs == null)
                    return;

                GraphHost.Visibility = Visibility.Hidden;
                Manual.Visibility = Visibility.Visible;
                Manual.Document = fs;
                Manual.MaxPagesAcross = 1;
                // Shows one page across, scaled to the viewer height.
                Manual.FitToHeight();
                xps.Close();
            }
            else if (path.Contains(".htm"))
            {
                GraphHost.Visibility = Visibility.Visible;
                Manual.Visibility = Visibility.Hidden;
                WBrowser.Navigate(new Uri(path));
            }
        }

        /// <summary>
        /// Both viewers are hidden first, so selecting a folder or an unsupported file leaves the
        /// preview area empty.
        /// </summary>
        private void ReportsGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GraphHost.Visibility = Visibility.Hidden;
            Manual.Visibility = Visibility.Hidden;

            var selectedReport = SelectedReport;
            if (selectedReport == null)
                return;

            string path = selectedReport.Path;
            bool isDir = selectedReport.IsDir;

            if (isDir)
                return;

            LoadReportToViewer(path);
        }

        /// <summary>
        /// Double-click enters a folder, previews XPS or HTML, and opens any other file with its
        /// default program through the shell.
        /// </summary>
        private void ReportsGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selectedReport = SelectedReport;
            if (selectedReport == null)
                return;

            string path = selectedReport.Path;
            GraphHost.Visibility = Visibility.Hidden;
            Manual.Visibility = Visibility.Hidden;
            // Covers the ".." row as well, whose path is the parent folder.
            if (selectedReport.IsDir)
            {
                ReportLocation = path;
                CreateReportsList();
                // Reapplies the date filter to the new folder's list.
                if (IsFilterByDate)
                {
                    ReportsGrid.ItemsSource =
                        new ObservableCollection<Report>(Reports.Where(
                            p =>
                            (p.IsDir && p.Name == "..") ||
                            (p.DateCreation >= DateFilterFrom.SelectedDate &&
                             p.DateCreation <= DateTime.Parse(DateFilterTo.Text).AddDays(1))));
                }
                // Moves focus to the first row of the new list, usually ".." when below the root.
                ForceFocus(true);
            }
            else if (path.Contains(".xps"))
            {
                var xps = new XpsDocument(path, FileAccess.Read);
                FixedDocumentSequence fs = xps.GetFixedDocumentSequence();
                if (fs == null)
                    return;

                GraphHost.Visibility = Visibility.Hidden;
                Manual.Visibility = Visibility.Visible;
                Manual.Document = fs;
                Manual.MaxPagesAcross = 1;
                Manual.FitToHeight();
                xps.Close();
            }
            else if (path.Contains(".htm"))
            {
                GraphHost.Visibility = Visibility.Visible;
                Manual.Visibility = Visibility.Hidden;
                WBrowser.Navigate(new Uri(path));
            }
            else
            {
                // Throws if no program is associated with the file type, since nothing here
                // catches it.
                System.Diagnostics.Process.Start(path);
            }
        }

        private void ReportsGridKeyDown(object sender, KeyEventArgs e)
        {
            var selectedReport = SelectedReport;
            if (selectedReport == null)
                return;

            string path = selectedReport.Path;

            // Enter enters a folder or opens a file externally; XPS and HTML files are skipped
            // because selecting them already shows the preview.
            if (e.Key == Key.Return)
            {
                if (selectedReport.IsDir)
                {
                    ReportLocation = path;
                    CreateReportsList();
                    if (IsFilterByDate)
                    {
                        ReportsGrid.ItemsSource =
                            new ObservableCollection<Report>(Reports.Where(
                                p =>
                                (p.IsDir && p.Name == "..") ||
                                (p.DateCreation >= DateFilterFrom.SelectedDate &&
                                 p.DateCreation <= DateTime.Parse(DateFilterTo.Text).AddDays(1))));
                    }
                    ForceFocus(true);
                }
                else if (path.Contains(".xps") || path.Contains(".htm"))
                {
                    return;
                }
                else
                {
                    System.Diagnostics.Process.Start(path);
                }
            }

            // Left and Right jump to the first and last row; after Enter these checks fail,
            // because the key is Return.
            if (e.Key == Key.Left)
            {
                ForceFocus(true);
            }

            if (e.Key == Key.Right)
            {
                ForceFocus(false);
            }
        }
        
        /// <summary>
        /// Обработка нажатия клавиатуры на кнопки Arrow Left и Arrow Right при просмотре
        /// списка файлов в левом окне навигатора
        /// </summary>
        /// <param name="isGotoFirst">Если true, то вернуться к первому отчету, иначе перейти к последнему.</param>
        private void ForceFocus(bool isGotoFirst)
        {
            // Selects the first or last row, makes its first column the current cell and starts
            // editing it.
            ReportsGrid.Focus();
            ReportsGrid.SelectedIndex = isGotoFirst ? 0 : ReportsGrid.Items.Count - 1;
            // Stops before building a cell for an empty grid, where Items[0] would throw.
            if (ReportsGrid.Items.Count < 1)
                return;
            ReportsGrid.CurrentCell = isGotoFirst
                                          ? new DataGridCellInfo(ReportsGrid.Items[0], ReportsGrid.Columns[0])
                                          : new DataGridCellInfo(ReportsGrid.Items[ReportsGrid.Items.Count - 1],
                                                                 ReportsGrid.Columns[0]);
            ReportsGrid.BeginEdit();
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            // NavigationService is null when the page is not hosted in a navigation frame.
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        /// <summary>
        /// XPS printing uses the document already loaded into the viewer, not the file at the path,
        /// so it depends on the selection having loaded that preview.
        /// </summary>
        private void PrintClick(object sender, RoutedEventArgs e)
        {
            var selectedReport = SelectedReport;
            if (selectedReport == null)
                return;

            string path = selectedReport.Path;

            //Печать XPS документа, содержащего Visual элементы.
            if (path.Contains(".xps"))
            {
                var pdlg = new PrintDialog { UserPageRangeEnabled = true };
                if (pdlg.ShowDialog() != true)
                    return;

                // With a user page range, the paginator is wrapped so that only the chosen pages
                // go to the printer.
                DocumentPaginator paginator = Manual.Document.DocumentPaginator;
                //Установка диапазона печати страниц на диалоге.
                if (pdlg.PageRangeSelection == PageRangeSelection.UserPages)
                    paginator = new PageRangeDocumentPaginator(Manual.Document.DocumentPaginator, pdlg.PageRange);

                //Вывод документа на печать.
                pdlg.PrintDocument(paginator, selectedReport.Name);
            }

            //Печать HTML документа, созданного из HTML-шаблона.
            if (!path.Contains(".html"))
                return;

            // RunWorkerCompleted is raised on the context that started the worker, so the
            // browser's preview dialog opens on the UI thread after a 200 ms pause without
            // blocking it in the meantime.
            var bw = new BackgroundWorker();
            bw.DoWork += (o, args) => Thread.Sleep(200);
            bw.RunWorkerCompleted += (o, args) => WBrowser.ShowPrintPreviewDialog();
            bw.RunWorkerAsync();
        }

        private void HelpClick(object sender, RoutedEventArgs e)
        {
            // The help page is created once, stored on the shared helper and reused; each click
            // navigates to it and opens the document again.
            string doc = NavigatorHelper.GetDocPathByHelpId("navigator_reports");
            if (NavigationService == null)
                return;
            if (NavigatorHelper.Manuals == null)
                NavigatorHelper.Manuals = new PageManuals(doc);

            NavigationService.Navigate(NavigatorHelper.Manuals);
            NavigatorHelper.Manuals.OpenDocument(doc);
        }

        private void AddItemClick(object sender, RoutedEventArgs e)
        {
            // Opens the button's context menu on a normal click, not only on right-click.
            if (AddItem.ContextMenu != null)
                AddItem.ContextMenu.IsOpen = true;
        }

        private void AddFolderClick(object sender, RoutedEventArgs e)
        {
            // Only raises the flag; CreateNewFolderClick and CancelCreateNewFolderClick clear it
            // again.
            IsNewFolder = true;
        }

        private void CreateNewFolderClick(object sender, RoutedEventArgs e)
        {
            // An empty name or a folder that already exists returns silently and leaves the
            // new-folder state on.
            if (string.IsNullOrEmpty(NewFolderName.Text))
                return;

            if (Directory.Exists(ReportLocation + "\\" + NewFolderName.Text))
                return;

            // The folder is created inside the scope returned by TryImpersonate, which ends when
            // the using block is disposed.
            using (SecureUser.TryImpersonate())
            {
                Directory.CreateDirectory(ReportLocation + "\\" + NewFolderName.Text);
            }
            CreateReportsList();
            IsNewFolder = false;
        }

        private void CancelCreateNewFolderClick(object sender, RoutedEventArgs e)
        {
            IsNewFolder = false;
        }

        private void DeleteItemClick(object sender, RoutedEventArgs e)
        {
            var selectedReport = SelectedReport;
            // The ".." row points at the parent folder and is never deleted.
            if (selectedReport == null || (selectedReport.IsDir && selectedReport.Name == ".."))
                return;

            if (MessageBox.Show(Browser.Properties.Resources.ReportsDeleteSelectedObjectConfirm, "",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Information) != MessageBoxResult.Yes)
                return;

            string path = selectedReport.Path;
            try
            {
                // A folder is emptied bottom-up because Directory.Delete without the recursive
                // flag needs an empty folder: first every file in the tree, then every subfolder,
                // then the folder itself.
                if (selectedReport.IsDir)
                {
                    var files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
                    foreach (string file in files)
                    {
                        using (SecureUser.TryImpersonate())
                        {
                            File.Delete(file);
                        }
                    }

                    // Longer paths are deleted first, so a child such as A\B\C goes before its
                    // parent A\B.
                    var directories = Directory.GetDirectories(path, "*", SearchOption.AllDirectories)
                                               .OrderByDescending(dir => dir.Length);
                    foreach (string folder in directories)
                    {
                        using (SecureUser.TryImpersonate())
                        {
                            Directory.Delete(folder);
                        }
                    }

                    using (SecureUser.TryImpersonate())
                    {
                        Directory.Delete(path);
                    }
                }
                else
                {
                    using (SecureUser.TryImpersonate())
                    {
                        File.Delete(path);
                    }
                }

                // Runs only when everything succeeded; after an exception, items already deleted
                // stay deleted and the list is not rebuilt here.
                CreateReportsList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Browser.Properties.Resources.ReportsObjectImpossibleDelete + "\n" + ex.Message, "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void AddFileClick(object sender, RoutedEventArgs e)
        {
            // The dialog opens in the system directory, and several files can be picked at once.
            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = Environment.SystemDirectory,
                Multiselect = true
            };

            if (openFileDialog.ShowDialog() == false)
                return;

            var files = openFileDialog.FileNames;
            foreach (string fileName in files)
            {
                string fileNameShort = Path.GetFileName(fileName);
                // A null file name ends the whole loop, so the remaining files are not copied and
                // the list is not rebuilt.
                if (fileNameShort == null)
                    return;

                // Each file keeps its name and is copied into the folder shown now.
                string destFileName = Path.Combine(ReportLocation, fileNameShort);

                try
                {
                    using (SecureUser.TryImpersonate())
                    {
                        NavigatorHelper.FileCopySafety(fileName, destFileName);
                    }
                }
                catch
                {
                    // A failed copy is only logged, and the loop goes on with the next file.
                    StaticLog.LogError("PageReports | AddFileClick | Невозможно скопировать файл " + destFileName);
                }
            }
            // Rebuilt once, after all copies have been tried.
            CreateReportsList();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copied to a local first, so a handler removed on another thread between the check
            // and the call cannot cause a null call.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    #endregion Обработка событий
}
