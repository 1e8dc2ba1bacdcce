/*
 * Builds the main window, which hosts one navigation frame whose pages are created on first use,
 * cached in static properties of NavigatorHelper and reused afterwards. Construction shows a
 * splash screen, loads the stored settings and opens the start page. Once the window has loaded it
 * logs in the user, applies the command-line switch, registers hot keys and runs two startup
 * checks. The top-menu handlers either switch pages or restart the application with a switch.
 * Full-text search runs on a pool thread and scans every XPS manual, sending progress and results
 * back to the UI through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Xps.Packaging;
using Browser.Helpers;
using Browser.Properties;
using Welnovel.Account;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.GLPLibrary;
using Microsoft.Win32;

namespace Browser
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    [Localizable(false)]
    public partial class MainWindow
    {        
        /// <summary>
        /// Содержимое главного окна
        /// </summary>
        public static Frame FrameContentStatic;       

        /// <summary>
        /// Брэнд
        /// </summary>
        public Brush Logo { get; set; }

        /// <summary>
        /// Holds the short type name of the page now shown in the frame. FrameContentNavigated sets
        /// it, and ViewHelpOnExecuted reads it to pick a help id.
        /// </summary>
        private string _currentPage = string.Empty;

        /// <summary>
        /// Конструктор
        /// </summary>
        public MainWindow()
        {
            #region Сплаш-скрин

            // Only a stored value of exactly "rus" gives the Russian splash image. A missing or
            // null registry value falls back to "eng" and so gives the English one.
            var lang = (External.GetSafeRegistryValue<string>(Registry.LocalMachine, @"Software\Welnovel\Panels", "Language", "eng") ?? "eng") == "rus" ? "Ru" : "En";
            var splash = new SplashScreen($"Templates/SplashScreen{lang}.png");
            // With autoClose set to true, the splash closes by itself once the application has
            // finished loading, so no code closes it explicitly.
            splash.Show(true);

            #endregion            

            // The UI language is set up before InitializeComponent, so localized resources used by
            // the XAML resolve in the chosen language.
            Welnovel.Analytic31.CommonClasses.Language.SetupRegLanguage();

            InitializeComponent();            

            // The settings file is loaded before BrowserSettings is registered, so the registered
            // instance can take its stored values. BrowserClosing saves the same file back on
            // exit.
            Storage.UniversalStorage.Load(Path.Combine(NavigatorHelper.PathDataBrowser, "Settings.xml"));
            Storage.UniversalStorage.RegisterObject(BrowserSettings.Instance, "BrowserSettings");            

            // Preparation runs on a pool thread so the constructor does not wait for it. Code that
            // depends on its results cannot assume it has finished.
            ThreadPool.QueueUserWorkItem(w => NavigatorHelper.Instance.Preparation());

            // The static frame reference is set before Start, so other code can navigate the main
            // frame without holding the window.
            FrameContentStatic = FrameContent;
            Start();
            RunInfoCenter();

            Title = Title + @" – " + Assembly.GetEntryAssembly().GetName().Version;

            if (NavigatorHelper.Instance.IsTablet)
            {
                // On a tablet the window loses its border and caption.
                WindowStyle = WindowStyle.None;
            }
        }        

        /// <summary>
        /// НЕ ДЛЯ ЭТОЙ АРХИТЕКТУРы
        /// </summary>
        /// <returns></returns>
        private static bool IsAdmin()
        {
            // Access counts as administrative in two cases: when no accounts exist at all, or when
            // there is an active account that holds the management permission.
            return AccountManager.Instance.Accounts.Count == 0 || (AccountManager.Instance.Active != null && AccountManager.Instance.CheckPermissions(Permissions.AccessToManagement));
        }

        /// <summary>
        /// Событие после загрузки окна
        /// </summary>
        private void BrowserLoaded(object sender, RoutedEventArgs e)
        {
            // не ТЧиП
            if (AccountManager.Instance.Accounts != null && AccountManager.Instance.Accounts.Count != 0 && AccountManager.Instance.Active == null)
            {
                // A login prompt appears only when accounts are defined and nobody is logged in
                // yet. With no accounts, the window opens without a login.
                AccountManager.Instance.Login();
            }

            // The command-line switch is handled after login, so a switch that opens a page does
            // so in the logged-in session.
            CommandLineParse();            
            // Without a main window there is no handle to attach hot keys to, so the hot-key setup
            // and both checks are skipped.
            if (Application.Current.MainWindow == null)
            {
                return;
            }
            try
            {
                // The hot-key host attaches to the window's Win32 source, which exists only after
                // the window has been shown. That is why this runs in Loaded rather than in the
                // constructor.
                var source = (HwndSource)PresentationSource.FromVisual(Application.Current.MainWindow);
                var manager = new HotKeyHost(source);
                // Ctrl+F11 starts screen recording and Ctrl+F12 stops it.
                // CustomHotKey.OnHotKeyPress picks the action by these names.
                manager.AddHotKey(new CustomHotKey("StartScreenRecord", Key.F11, ModifierKeys.Control, true));
                manager.AddHotKey(new CustomHotKey("StopScreenRecord", Key.F12, ModifierKeys.Control, true));
            }
            catch
            {
                // If registration fails, for example because the key combination is already taken,
                // only a log entry is written and loading carries on.
                StaticLog.LogError("Регистрация горячих клавиш");
            }

            CheckDataStorePassword();
            CheckLocalVersion();
        }

        /// <summary>
        /// Shows a warning when the data store is remote, its root folder counts as secured and no
        /// store password is in the registry. Any exception, including one from reading the
        /// registry, is only logged as info.
        /// </summary>
        private static void CheckDataStorePassword()
        {
            try
            {
                // Проверим пароль удалённого хранилища
                var pass = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Welnovel\\Accounts", "WelnovelDataStore", null);
                if (NavigatorHelper.Instance.IsRemoteDataStore && NavigatorHelper.CheckFolderSecure(Analytic3DataPath.Root) && pass == null)
                {
                    MessageBox.Show(Properties.Resources.ErrorPasswordRemoteDataStore, Properties.Resources.MessageCaptionWarning,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch(Exception ex)
            {
                StaticLog.LogInfo(ex.ToString());
            }
        }

        /// <summary>
        /// Обработка командной строки
        /// </summary>
        private void CommandLineParse()
        {
            // Element 0 is the executable path, so a switch exists only when there are at least
            // two elements.
            var arguments = Environment.GetCommandLineArgs();
            
            if (arguments.Length <= 1)
            {
                return;
            }

            // The switch is normalized the same way as in App.Run: every slash is removed, and the
            // result is lower-cased unless it contains "license", whose id must keep its case.
            var command = arguments[1].Replace("/", "");
            // Перевод команды в нижний регистр
            if (!command.Contains("license"))
            {
                command = command.ToLower();
            }

            switch (command)
            {
                // A switch made only of slashes ends up empty and does nothing.
                case "":
                    break;
                case "admin":
                    // The admin page is built fresh each time and is not cached like the other
                    // pages.
                    FrameContent.NavigationService.Navigate(new PageAdmin());
                    break;
                // "langswitch" only marks a restart after a language change, so the window just
                // opens on its start page.
                case "langswitch":
                    break;
                case "openreportstore":
                    if (NavigatorHelper.Reports == null)
                    {
                        NavigatorHelper.Reports = new PageReports("");
                    }

                    FrameContent.NavigationService.Navigate(NavigatorHelper.Reports);
                    break;
                case "versioninfo":
                    NavigatorHelper.OpenVersionList();
                    break;
                case "audit":
                    // The "audit" switch turns GLP mode on for this session. No page change
                    // follows.
                    GLPCommon.Settings.IsGLPActive = true;
                    break;
                default:
                    if (command.Contains("license"))
                    {
                        // A key such as "license=ABC" opens the license page for product id "ABC".
                        // Any other key is treated as a manual path or help id.
                        LoadLicenseInfo(command);
                        return;
                    }

                    LoadManual(command);
                    break;
            }
        }
        
        /// <summary>
        /// Добавить стартовую страницу
        /// </summary>
        public void Start()
        {
            // The frame's NavigationService can still be null at this point in construction. In
            // that case the start page is not shown.
            if (FrameContent.NavigationService == null)
            {
                return;
            }
            // The start page is created once and then reused, so it keeps its state between
            // visits.
            if (NavigatorHelper.Start == null)
            {
                NavigatorHelper.Start = new PageStart();
            }
            FrameContent.NavigationService.Navigate(NavigatorHelper.Start);
        } 
        
        /// <summary>
        /// Проверяем локальную версию
        /// </summary>
        private static void CheckLocalVersion()
        {
            // Every failure inside this method, such as the share being unreachable or an
            // unreadable file version, is swallowed, and startup continues.
            try
            {
                if (!Directory.Exists(@"\\share.example\V1\g08123\Тестовые версии ПО"))
                {
                    return;
                }

                // Candidate installers are found by file-name pattern in the test-build folder.
                var fn = Directory.GetFiles(@"\\share.example\V1\g08123\Тестовые версии ПО", "Browser-3.0.*.exe");
                var assembly = Assembly.GetEntryAssembly();
                if (assembly == null)
                {
                    return;
                }

                var ver = assembly.GetName().Version;
                // Turns the version into a number that can be compared. A MinorRevision above 100
                // is added as ten-thousandths, so Build 5 with 6111 gives 5.6111. A smaller one is
                // scaled by 100 first, so 61 gives 5 + 0.61 = 5.61.
                double localVer = ver.MinorRevision > 100 ? ver.Build + 0.0001 * ver.MinorRevision : ver.Build + 0.0001 * ver.MinorRevision * 100;
                // Files are tried in descending name order, so the highest-named installer is
                // checked first.
                foreach (var f in fn.OrderByDescending(f => f))
                {
                    var remoteVer1 = FileVersionInfo.GetVersionInfo(f);
                    // в редмайне: *.*.*.6[11-99] => В названии файла: *.*.*.60[11-99] (версия 301, 6111, 601115 в битом файле (В файлах должно быть не так))
                    // в редмайне: *.*.*.6[1001-9023] => В названии файла: *.*.*.6[1001-9023] (версия 3010 => 60101 в битом файле (В файлах должно быть не так))
                    double remoteVer = remoteVer1.FilePrivatePart > 100 ? remoteVer1.FileBuildPart + 0.0001 * remoteVer1.FilePrivatePart : remoteVer1.FileBuildPart + 0.0001 * remoteVer1.FilePrivatePart * 100;
                    // Installers that are not newer than the running build are skipped.
                    if (remoteVer <= localVer)
                    {
                        continue;
                    }
                    // The user is asked only about the first newer installer. Answering No ends
                    // the check without offering any of the other files.
                    if (!string.IsNullOrEmpty(f) && MessageBox.Show($"Текущая версия Навигатора: {localVer}\nДоступна версия: {remoteVer}\nУстановить?",
                            "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) != MessageBoxResult.Yes)
                    {
                        // Инсталлятор не выбран
                        return;
                    }
                    // On Yes the installer is started and the application shuts down, so the
                    // update can replace the running files.
                    Process.Start(f);
                    Application.Current.Shutdown();
                    return;
                }
            }
            catch
            {                
            }
        }
       
        /// <summary>
        /// Запускаем информационный центр (ИЦ)
        /// </summary>
        private static void RunInfoCenter()
        {
            // Any failure, such as the server being unreachable, is swallowed, and the news page
            // simply does not open.
            try
            {
                var htmlString = NavigatorHelper.GetRedmineData("news.xml");
                // Only the first id element found in the downloaded feed is used. It is matched
                // case-insensitively and non-greedily.
                var match = Regex.Match(htmlString, @"<id>(.*?)</id>", RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    return;
                }

                var currentNews = match.Groups[1].Value;
                // On the first run no id is stored yet: the current id is saved, and execution
                // still falls through so the news page opens.
                if (BrowserSettings.Instance.LastNews == null)
                {
                    BrowserSettings.Instance.LastNews = currentNews;
                }
                else
                {
                    var lastNews = BrowserSettings.Instance.LastNews;
                    // An id equal to the stored one means nothing new has arrived, so no page
                    // opens.
                    if (currentNews == lastNews)
                    {
                        return;
                    }
                    BrowserSettings.Instance.LastNews = currentNews;
                }
                // The news page opens in the default browser on the first run and whenever the
                // latest id changes. The new id was already stored above.
                Process.Start(@"http://redmine.example/news");
            }
            catch
            {
                // Инфо центр
            }
        }
        
        /// <summary>
        /// Лого
        /// </summary>
        private void LogoClick(object sender, RoutedEventArgs e)
        {
            // If the common data folder is missing, the logo opens the vendor site from the OEM
            // settings instead of the in-app bug collector.
            if (!Directory.Exists(NavigatorHelper.PathWelnovelCommon))
            {
                Process.Start(NavigatorHelper.Oem.Site);
                return;
            }

            if (FrameContent.NavigationService == null)
            {
                return;
            }
            // The bug-collector page is created on the first click and then reused.
            if (NavigatorHelper.BugCollector == null)
            {
                NavigatorHelper.BugCollector = new PageBugCollector();
            }
            FrameContent.NavigationService.Navigate(NavigatorHelper.BugCollector);
        }
        
        /// <summary>
        /// Страница старт
        /// </summary>
        private void TopMenuStartClick(object sender, RoutedEventArgs e)
        {
            if (NavigatorHelper.WebBrowser != null)
            {
                // The embedded browser's address is cleared before leaving for the start page.
                NavigatorHelper.WebBrowser.WBrowser.Url = null;
            }

            if (FrameContent.NavigationService == null)
            {
                return;
            }

            if (NavigatorHelper.Start == null)
            {
                NavigatorHelper.Start = new PageStart();
            }

            FrameContent.NavigationService.Navigate(NavigatorHelper.Start);
        }
        
        /// <summary>
        /// Страница администрирование
        /// </summary>
        private void TopMenuAdminClick(object sender, RoutedEventArgs e)
        {
            // Users without administrative access get a message, and no restart happens.
            if (!IsAdmin())
            {
                MessageBox.Show(Properties.Resources.MessageNotPermissionToChangeGlobal, string.Empty, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Restarts with the "/admin" switch and the "runas" verb. App.Run lets "admin" open
            // its own window even while another instance is running.
            NavigatorHelper.Restart("/admin", "runas");
        }
        
        /// <summary>
        /// Смена языка
        /// </summary>
        private void TopMenuLangClick(object sender, RoutedEventArgs e)
        {
            // The target language comes from the clicked button's Tag. A button without a Tag
            // would throw here.
            var newLang = ((Button)sender).Tag.ToString();
            // Clicking the current language does nothing.
            if (newLang == NavigatorHelper.Lang)
            {
                return;
            }
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Welnovel\Panels", "Language", newLang);
            // The value is read back after writing. If it does not match, the other keys, the
            // cache and the restart are all left alone.
            if (External.GetSafeRegistryValue<string>(Registry.LocalMachine, @"Software\Welnovel\Panels", @"Language", string.Empty) != newLang)
            {
                return;
            }

            // Each other product key is updated only when the read returns a non-null value.
            if (External.GetSafeRegistryValue<string>(Registry.LocalMachine, @"Software\Welnovel\CrystallPanels2", "Language", string.Empty) != null)
            {
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Welnovel\CrystallPanels2", "Language", newLang);
            }
            if (External.GetSafeRegistryValue<string>(Registry.LocalMachine, @"Software\Welnovel\Analytic250", "Language", string.Empty) != null)
            {
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Welnovel\Analytic250", "Language", newLang);
            }
            if (External.GetSafeRegistryValue<string>(Registry.LocalMachine, @"Software\Welnovel\Energy", "Language", string.Empty) != null)
            { 
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Welnovel\Energy", "Language", newLang); 
            }

            // The plugin cache files are deleted before the restart, so they are rebuilt in the
            // new language.
            CleanPluginsCache();
            // Restarts with "/langswitch", which App.Run always lets start its own window.
            NavigatorHelper.Restart("/langswitch", "runas");
        }

        /// <summary>
        /// Очистка файла кэша плагинов: Plugins.info/Extensions.info
        /// </summary>
        private static void CleanPluginsCache()
        {
            // Both cache files sit under the data root in the Analytic31\Cache folder.
            var fp = Path.Combine(Analytic3DataPath.Root, "Analytic31\\Cache\\Plugins.info");
            var fe = Path.Combine(Analytic3DataPath.Root, "Analytic31\\Cache\\Extensions.info");

            try
            {
                // If the first attempt fails with any exception, both deletions are retried under
                // impersonation. A file deleted before the failure is then just skipped by the
                // Exists check.
                if (File.Exists(fp))
                {
                    File.Delete(fp);
                }
                if (File.Exists(fe))
                {
                    File.Delete(fe);
                }
            }
            catch
            {
                try
                {
                    // Используем импресонацию
                    using (SecureUser.TryImpersonate())
                    {
                        if (File.Exists(fp))
                        {
                            File.Delete(fp);
                        }
                        if (File.Exists(fe))
                        {
                            File.Delete(fe);
                        }
                    }
                }
                catch
                {
                    // If the impersonated retry also fails, only a log entry is written. The
                    // language change and restart still go ahead.
                    StaticLog.LogError("Ошибка удаления кэша плагинов");
                }
            }
        }

        /// <summary>
        /// Поиск
        /// </summary>
        private void TopSearchClick(object sender, RoutedEventArgs e)
        {
            // An empty query starts no search. The search runs on a pool thread so the window
            // stays responsive.
            if (string.IsNullOrEmpty(Query.Text))
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(w => Search());
        }

        /// <summary>
        /// Поиск по ентеру
        /// </summary>
        private void QueryKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Return key with a non-empty query starts the search.
            if (e.Key != Key.Return || string.IsNullOrEmpty(Query.Text))
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(w => Search());
        }

        private void Search()
        {
            try
            {
                // If the manuals folder is missing, the search ends silently and shows no progress
                // or results.
                var directory = NavigatorHelper.PathDocs;
                if (!Directory.Exists(directory))
                {
                    return;
                }
                var files = Directory.GetFiles(directory, "*.xps", SearchOption.AllDirectories).ToList();
                // The document currently open on the manuals page is searched as well, even when
                // it lies outside the manuals folder. It is never added twice.
                if (!files.Contains(PageManuals.LoadedDocument) && PageManuals.LoadedDocument != null)
                {
                    files.Add(PageManuals.LoadedDocument);
                }
                // Invoke is synchronous, so the progress bar and the cleared results are in place
                // before scanning begins.
                Dispatcher.Invoke(new Action(() =>
                {
                    Progress.Visibility = Visibility.Visible;
                    Progress.Value = 0;
                    // The bar's maximum is the file count, and each file advances it by one before
                    // that file is searched.
                    Progress.Maximum = files.Count;
                    Helpers.Search.Instance.SearchResults.Clear();
                }));
                foreach (var file in files)
                {
                    Dispatcher.Invoke(new Action(() => Progress.Value++));
                    // If one file fails, the error is logged and the remaining files are still
                    // searched.
                    try
                    {
                        SearchInXps(file);
                    }
                    catch (Exception ex)
                    {
                        StaticLog.LogError(ex.Message);
                    }
                }
                Dispatcher.Invoke(new Action(() =>
                {
                    Progress.Visibility = Visibility.Collapsed;
                    // When nothing matched, the bar is hidden and the current page stays as it is.
                    if (Helpers.Search.Instance.SearchResults.Count < 1)
                    {
                        return;
                    }
                    if (NavigatorHelper.Manuals == null)
                    {
                        // The manuals page is created without a document when it is only needed to
                        // show search results.
                        NavigatorHelper.Manuals = new PageManuals(null);
                    }
                    NavigatorHelper.Manuals.SearchResultGrid.Visibility = Visibility.Visible;
                    NavigatorHelper.Manuals.CloseSearchResult.Visibility = Visibility.Visible;
                    // The result grid and its close button are made visible before the manuals
                    // page is shown.
                    FrameContent.NavigationService.Navigate(NavigatorHelper.Manuals);
                }));
            }
            catch (Exception ex)
            {
                StaticLog.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Collects the words of every Glyphs element on each page and fuzzy-matches the query
        /// against runs of that many consecutive words. Each hit is added to the shared results on
        /// the UI thread.
        /// </summary>
        private void SearchInXps(string file)
        {
            if (!File.Exists(file))
            {
                return;
            }
            using (var doc = new XpsDocument(file, FileAccess.Read))
            {
                var reader = doc.FixedDocumentSequenceReader;
                if (reader == null)
                {
                    return;
                }
                var documents = reader.FixedDocuments;
                // The query is lower-cased once per file. The page text is passed to FuzzySearch
                // as it is.
                var query = Helpers.Search.Instance.Query.ToLower();
                // Result indices start at 0 for each file and count up across all its pages.
                var index = 0;
                var name = Path.GetFileNameWithoutExtension(file);
                foreach (var d in documents)
                {
                    foreach (var p in d.FixedPages)
                    {
                        var glifs = new List<string>();
                        var page = p.PageNumber;
                        var xpsreader = p.XmlReader;
                        // Only the UnicodeString attribute of Glyphs elements carries text. Every
                        // other node is skipped.
                        while (xpsreader.Read())
                        {
                            if (xpsreader.NodeType != System.Xml.XmlNodeType.Element || xpsreader.Name != "Glyphs" || !xpsreader.MoveToAttribute("UnicodeString"))
                            {
                                continue;
                            }
                            glifs.AddRange(xpsreader.Value.Split(' '));
                        }
                        var mlifs = new List<string>();
                        // The window size equals the number of space-separated words in the query.
                        // For "gas flow" and page words [a, b, c], the candidates are "a b" and "b
                        // c".
                        var wordsCount = query.Split(' ').Length;
                        // If a page has fewer words than the query, no candidates are built for
                        // it.
                        for (var i = 0; i <= glifs.Count - wordsCount; i++)
                        {
                            mlifs.Add(string.Join(" ", glifs.GetRange(i, wordsCount)).TrimEnd(' '));
                        }
                        // Candidates are matched with a similarity threshold of 0.7.
                        foreach (var fword in FuzzySearch.Search(query, mlifs, 0.7))
                        {
                            // Invoke is synchronous, so the result reads index before the
                            // increment below. Each hit therefore gets its own number.
                            Dispatcher.Invoke(new Action(() => Helpers.Search.Instance.SearchResults.Add(new SearchResult
                            {
                                Index = index,
                                File = file,
                                Name = name,
                                Match = fword,
                                Page = page
                            })));
                            index++;
                        }
                    }
                }
            }
        }

        #region Сохранение настроек

        /// <summary>
        /// Событие закрытия MainWindow
        /// </summary>
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Сохранение настроек приложения
        /// </summary>
        private void BrowserClosing(object sender, CancelEventArgs e)
        {
            try
            {
                // If the emulator executable is present, it is started with "/Close" before the
                // settings are saved.
                if (File.Exists(Path.Combine(NavigatorHelper.PathAppWelnovel, @"GCEmulator 1.0\GcEmulator.exe")))
                {
                    Process.Start(Path.Combine(NavigatorHelper.PathAppWelnovel, @"GCEmulator 1.0\GcEmulator.exe"), "/Close");
                }

                // Settings are saved to the same file the constructor loaded. Because this is in
                // the same try block, a failure to start the emulator also skips the save.
                Storage.UniversalStorage.Save(Path.Combine(NavigatorHelper.PathDataBrowser, "Settings.xml"));
            }
            catch
            {
                StaticLog.LogError("MainWindow | BrowserClosing");
            }
        }

        #endregion

        #region Навигация

        /// <summary>
        /// Смена ссылок
        /// </summary>
        private void FrameContentNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // Only navigations in a Frame are checked. Anything else is allowed.
            var navigator = e.Navigator as Frame;
            if (navigator == null)
            {
                return;
            }
            // The test looks at the frame's current Source, not at the target. Any navigation is
            // cancelled while the current address has a fragment starting with "#pg", in any case.
            if (navigator.Source != null && navigator.Source.IsAbsoluteUri && !string.IsNullOrEmpty(navigator.Source.Fragment) && navigator.Source.Fragment.StartsWith("#pg", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                // Отменить навигацию текстового редактора, чтоб не создавалась новая страница при перелистывании
                e.Cancel = true;
            }
            // In the same way, navigation is cancelled while the frame's current address contains
            // "http".
            if (navigator.Source != null && navigator.Source.IsAbsoluteUri && navigator.Source.ToString().Contains("http"))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Загрузка руководства пользователя
        /// </summary>
        /// <param name="commandLine">Идентификатор</param>
        private void LoadManual(string commandLine)
        {
            // A key containing ".xps" is used as a path. Any other key is looked up as a help id.
            var docPath = commandLine.Contains(".xps") ? commandLine : NavigatorHelper.GetDocPathByHelpId(commandLine);
            var serverDocsPath = Path.Combine(@"\\share.example\Groups\g08018\_ИЛ\Документация\Руководства по эксплуатации", NavigatorHelper.Lang);
            // When the server documentation folder for the current language exists, the local docs
            // prefix is replaced by the server path. The whole path is lower-cased in the process.
            docPath = Directory.Exists(serverDocsPath) ? docPath.ToLower().Replace(NavigatorHelper.PathDocs.ToLower(), serverDocsPath.ToLower()) : docPath;
            if (string.IsNullOrEmpty(docPath))
            {
                return;
            }
            object nextPage;
            // The comparison ignores case: paths inside the reports folder open on the reports
            // page, and everything else opens on the manuals page.
            if (docPath.ToLower().Contains(Analytic3DataPath.Reports.ToLower()))
            {
                if (NavigatorHelper.Reports == null)
                {
                    NavigatorHelper.Reports = new PageReports(docPath);
                }
                // The report is loaded into the viewer, and the report list selection moves to it
                // only if an entry with the same path exists.
                NavigatorHelper.Reports.LoadReportToViewer(docPath, false);
                var report = NavigatorHelper.Reports.Reports.FirstOrDefault(r => r.Path.Equals(docPath, StringComparison.InvariantCultureIgnoreCase));
                if (report != null)
                {
                    NavigatorHelper.Reports.SelectedReport = report;
                }
                nextPage = NavigatorHelper.Reports;
            }
            else
            {
                if (NavigatorHelper.Manuals == null)
                {
                    NavigatorHelper.Manuals = new PageManuals(docPath);
                }
                // The manuals page is reused, and the requested document is opened in it every
                // time.
                NavigatorHelper.Manuals.OpenDocument(docPath);    
                nextPage = NavigatorHelper.Manuals;
            }
            FrameContent.NavigationService.Navigate(nextPage);
        }

        /// <summary>
        /// Загрузка лицензионной информации по идентификатору лицензионного ключа
        /// </summary>
        /// <param name="key">Идентификатор лицензии (Navigator/Type/LicenseId)</param>
        private void LoadLicenseInfo(string key)
        {
            // Only the text between the first and second '=' is used: "license=ABC" gives "ABC",
            // and "a=b=c" gives "b". A key without '=' is ignored.
            var arr = key.Split('=');
            if (arr.Length < 2)
            {
                return;
            }

            var license = new LicenseInfo
            {
                // Идентификатор лицензии, необходимо найти продукт в этом ключе
                Id = arr[1],
                // Лицензия открыта (хак по незнанию какой продукт нужно собрать лицензионную информацию)
                IsActive = true,
                // Имя используемое для создания пути до продукта по идентификатору
                Name = arr[1]
            };
            // The license page is built once. Later calls only change its ProductId before
            // navigating to it.
            if (NavigatorHelper.LicenseInfo == null)
            {
                NavigatorHelper.LicenseInfo = new PageLicense(license);
            }
            NavigatorHelper.LicenseInfo.ProductId = license.Id;
            FrameContent.NavigationService.Navigate(NavigatorHelper.LicenseInfo);
        }

        /// <summary>
        /// Размер окна
        /// </summary>
        private void ViewHdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The window is set back to Normal first, because a maximized window would not take
            // the fixed size.
            WindowState = WindowState.Normal;
            Width = 1294;
            Height = 727;
        }

        /// <summary>
        /// Справка по текущей странице
        /// </summary>
        private void ViewHelpOnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            string helpId;
            // Each page name maps to a help id, and any page not listed falls back to "start". The
            // id then goes through LoadManual like a command-line key.
            switch (_currentPage)
            {
                case "PageStart":
                    helpId = "start";
                    break;
                case "PageAdmin":
                    helpId = "navigator_admin";
                    break;
                case "PageAudit":
                    helpId = "navigator_admin";
                    break;
                case "PageConnection":
                    helpId = "navigator_connections";
                    break;
                case "PageManuals":
                    helpId = "start";
                    break;
                case "PageMethodConverter":
                    helpId = "navigator_method_converter";
                    break;
                case "PageReports":
                    helpId = "navigator_reports";
                    break;
                case "PageWebBrowser":
                    helpId = "start";
                    break;
                default:
                    helpId = "start";
                    break;
            }
            LoadManual(helpId);
        }

        /// <summary>
        /// Смена ориентации окна
        /// </summary>
        private void BrowserSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The window counts as vertical only when it is strictly taller than it is wide. A
            // square window counts as horizontal.
            NavigatorHelper.Instance.IsVerticalOrientation = ActualHeight > ActualWidth;            
        }

        #endregion

        /// <summary>
        /// Страница
        /// </summary>
        private void FrameContentNavigated(object sender, NavigationEventArgs e)
        {
            if (e.Content == null)
            {
                return;
            }
            // For pages whose ToString returns the type name, this strips the namespace, so
            // "Browser.PageStart" becomes "PageStart". ViewHelpOnExecuted relies on exactly these
            // names.
            _currentPage = e.Content.ToString().Replace("Browser.", "");
        }

        /// <summary>
        /// Режим тестирования
        /// </summary>
        private void TestModeOn(object sender, ExecutedRoutedEventArgs e)
        {
            // Each call flips test mode and shows the new state in a message box.
            NavigatorHelper.Instance.IsTestMode = !NavigatorHelper.Instance.IsTestMode;
            MessageBox.Show($"Test mode status: {NavigatorHelper.Instance.IsTestMode}");
        }
    }

    /// <summary>
    /// A hot key that carries a name, which OnHotKeyPress uses to choose what to run. BrowserLoaded
    /// creates two of them for screen recording.
    /// </summary>
    public class CustomHotKey : HotKey
    {
        private string _name;

        public CustomHotKey(string name, Key key, ModifierKeys modifiers, bool enabled)
            : base(key, modifiers, enabled)
        {
            Name = name;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // Setting the same name again raises no change notification.
                if (value == _name)
                {
                    return;
                }
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        protected override void OnHotKeyPress()
        {
            if (Name == null)
            {
                return;
            }
            // Names other than the two recording commands run no action of their own. The base
            // handler still runs for them.
            switch (Name)
            {
                case "StartScreenRecord":
                    NavigatorHelper.Instance.ScreenRecordStart();
                    break;
                case "StopScreenRecord":
                    NavigatorHelper.Instance.ScreenRecordStop();
                    break;
            }
            // The base handler runs after the named action.
            base.OnHotKeyPress();
        }

        protected CustomHotKey(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // On deserialization, the name is restored from the "Name" entry after the base class
            // has restored its own state.
            Name = info.GetString("Name");
        }
    }
}
