/*
 * Starts the navigator as a single instance: the first launch runs the WPF application and listens
 * for requests, while a later launch passes its command-line argument to the running one and
 * exits. A named mutex tells the launches apart, and a GlobalCollection opened under a fixed name
 * carries the Help and Show keys between them. GcChanged turns a Help key into a page through
 * DoHelp and a Show key into window activation. Each page action is queued on the dispatcher,
 * builds its page in NavigatorHelper once, navigates the main window's frame to it and brings the
 * window forward.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Manager;
using Welnovel.GLPLibrary;
using Welnovel.Globals.Executor;
using Welnovel.Logger;
using Welnovel.RouteHelper;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace Browser
{
    [Localizable(false)]
    public partial class App
    {
        public string Lang = @"rus";

        /// <summary>
        /// Kept in a field so the named mutex object stays referenced while Run is executing the
        /// application.
        /// </summary>
        private Mutex _mutex;

        private GlobalCollection _gc;

        protected void Run()
        {
            Route.InitSystemExecutor(GlobalExecutor.Instance.Execute);
            GLPCommon.Init();
            var log = LogManager.GetLogWriter("Browser");
            // Forwards every StaticLog event to the Browser log writer: an attached exception wins
            // over the event type, Info and Error map to their own calls, and any other type is
            // written under its own name.
            StaticLog.OnLog += (sender, args) =>
            {
                var ex = args.Exception;
                if (ex != null)
                    log.Error(ex);

                else
                    switch (args.Type)
                    {
                        case "Info":
                            log.Info(args.Text);
                            break;
                        case "Error":
                            log.Error(args.Text);
                            break;
                        default:
                            log.Write(args.Type, args.Text);
                            break;
                    }
            };
            bool createdNew;
            // createdNew comes back false when another process already holds a mutex of this name,
            // which marks this launch as a second instance.
            _mutex = new Mutex(true, @"Navigator-186F8D29-6097-423C-A571-20A47DB3DD9F", out createdNew);
            // Both launches open the collection under the same name; the first subscribes to
            // Changed, and the second only writes to it.
            _gc = new GlobalCollection(@"Navigator-1EAD05D3-C006-42DD-AB4B-36FB0ABB5641", 4096, 10);

            var help = string.Empty;
            var arg = Environment.GetCommandLineArgs();
            if (arg.Length > 1)
            {
                // Only the first argument is used, with every slash removed, so /versioninfo
                // becomes versioninfo.
                help = arg[1].Replace(@"/", "");
            }

            // License keys keep their case so the product id after '=' survives: /license=AbC
            // stays license=AbC. The check is case-sensitive, so /License=AbC is lowercased to
            // license=abc.
            if (help.Contains(@"license") == false)
            {
                help = help.ToLower();
            }

            // admin and langswitch always start a full instance, even when one is already running;
            // DoHelp treats both as no-ops.
            if (help == @"admin" || help == @"langswitch")
            {
                createdNew = true;
            }

            if (createdNew)
            {
                _gc.Changed += GcChanged;
                // base.Run blocks until the application exits; only then is the log writer
                // disposed and old Browser logs swept.
                base.Run();

                var disp = log as IDisposable;
                if (disp != null)
                {
                    disp.Dispose();
                }
                LogManager.Sweep("Browser", false, 3);
            }
            else
            {
                // The handler is detached during the writes so this launch's own GcChanged does
                // not react to them; Help is written before Show.
                _gc.Changed -= GcChanged;
                _gc["Help"] = help;
                _gc["Show"] = "show";
                _gc.Changed += GcChanged;
            }
        }

        void GcChanged(object sender, GlobalCollectionEventArgs e)
        {
            // Help takes precedence, so Show is acted on only when Help is empty at the time of
            // the event. Each key is cleared after handling so the same request can be sent again.
            var help = _gc["Help"];

            if (string.IsNullOrEmpty(help)==false)
            {
                DoHelp(help);
                _gc["Help"] = String.Empty;
            }
            else if (string.IsNullOrEmpty(_gc["Show"])==false)
            {
                GuiUtils.InvokeInGui(() =>
                                     {
                                         GuiUtils.ActivateWindow(Current.MainWindow);
                                     });
                _gc["Show"] = string.Empty;
            }
        }

        private static void DoHelp(string key)
        {
            // Empty, admin and langswitch keys do nothing, and versioninfo and openreportstore
            // have fixed actions. Any other key containing license opens the license page;
            // everything else is treated as a help id or a document path.
            switch (key)
            {
                case "":
                    break;
                case "versioninfo":
                    NavigatorHelper.OpenVersionList();
                    break;
                case "openreportstore":
                    ShowReportStore();
                    break;
                case "admin":
                case "langswitch":
                    break;
                default:
                    if (key.Contains(@"license"))
                    {
                        ShowLicenseInfo(key);
                    }
                    else
                    {
                        ShowHelp(key);
                    }
                    break;
            }
        }

        private static void ShowReportStore()
        {
            // Queued with BeginInvoke, so the caller returns at once and the work runs later on
            // the UI thread; it stops quietly if the main window is not a MainWindow.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var window = Application.Current.MainWindow as MainWindow;
                if (window == null)
                    return;
                if (NavigatorHelper.Reports == null)
                {
                    // The reports page is built once and then reused by later calls, including
                    // those from ShowHelp.
                    NavigatorHelper.Reports = new PageReports(String.Empty);
                }
                window.FrameContent.NavigationService.Navigate(NavigatorHelper.Reports);
                ActivateWindow(window);
            }));
        }

        private static void ShowHelp(string key)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                string path;
                // A key naming an .xps file is opened as given; any other key is resolved to a
                // path, and an empty result cancels the request.
                if (key.Contains(@".xps"))
                {
                    path = key;
                }
                else
                {
                    path = NavigatorHelper.GetDocPathByHelpId(key);
                }

                var window = Application.Current.MainWindow as MainWindow;
                if (window == null || string.IsNullOrEmpty(path))
                    return;

                object active;
                // Paths under the reports data folder, compared case-insensitively, open in the
                // reports page; all other paths go to the manuals page.
                if (path.ToLower().Contains(Analytic3DataPath.Reports.ToLower()))
                {
                    if (NavigatorHelper.Reports == null)
                    {
                        // The path given here matters only on first creation; after that,
                        // LoadReportToViewer loads each report.
                        NavigatorHelper.Reports = new PageReports(path);
                    }
                    NavigatorHelper.Reports.LoadReportToViewer(path, true);
                    // Selects the listed report whose path matches, ignoring case, so the list
                    // reflects the loaded file; with no match the selection is left unchanged.
                    var report = NavigatorHelper.Reports.Reports.FirstOrDefault(r => r.Path.Equals(path, StringComparison.InvariantCultureIgnoreCase));
                    if (report != null)
                    {
                        NavigatorHelper.Reports.SelectedReport = report;
                    }
                    active = NavigatorHelper.Reports;
                }
                else
                {
                    if (NavigatorHelper.Manuals == null)
                    {
                        NavigatorHelper.Manuals = new PageManuals(path);
                    }
                    NavigatorHelper.Manuals.OpenDocument(path);
                    active = NavigatorHelper.Manuals;
                }

                window.FrameContent.NavigationService.Navigate(active);
                ActivateWindow(window);
            }));
        }

        private static void ShowLicenseInfo(string key)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // For license=AbC the split gives AbC as both Id and Name; a key without '=' is
                // ignored, and any text after a second '=' is dropped.
                var pr = key.Split('=');
                if (pr.Length < 2)
                    return;

                var info = new LicenseInfo
                        {
                            Id = pr[1],
                            IsActive = true,
                            Name = pr[1]
                        };
                var window = Application.Current.MainWindow as MainWindow;

                if (window == null)
                    return;

                if (NavigatorHelper.LicenseInfo == null)
                {
                    NavigatorHelper.LicenseInfo = new PageLicense(info);
                }
                // The license page is created once from the first request's info; later requests
                // only update its ProductId.
                NavigatorHelper.LicenseInfo.ProductId = info.Id;
                window.FrameContent.NavigationService.Navigate(NavigatorHelper.LicenseInfo);
                ActivateWindow(window);
            }));
        }

        public static void ActivateWindow(Window window)
        {
            if (window == null)
            {
                return;
            }
            // Minimizing and then restoring forces the window to the front: a maximized window
            // comes back maximized, and a minimized one comes back Normal. Toggling Topmost raises
            // it above other windows without leaving it pinned there.
            var windowState = window.WindowState;
            window.WindowState = WindowState.Minimized;
            window.WindowState = windowState == WindowState.Minimized ? WindowState.Normal : windowState;
            window.Activate();
            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
        }

        private void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var ms = e.Exception.ToString();
            // The full exception text, stack trace included, is logged and then shown in a message
            // box.
            StaticLog.LogError(ms);
            MessageBox.Show(ms, @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            try
            {
                var window = new MainWindow();
                // ShowDialog blocks until the main window closes; any exception raised while
                // creating or showing it is reported in a message box.
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
