using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Windows;

namespace UPSMonitor
{
    public partial class App
    {

        public static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public App()
        {
        }


        private bool CheckIsRunning()
        {
            bool ret;
            // A named mutex is shared by every process on the session, so a second copy sees that
            // it already exists. The initial-ownership request succeeds only if this call created
            // it.
            _appMutex = new Mutex(true, "7DAB7E74-DAED-4A2F-B383-F966C1A1B151", out ret);
            _ownsMutex = ret;

            if (!ret)
            {
                return true;
            }
            return false;
        }

        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            if (CheckIsRunning())
            {
                Logger.Info("UPSMonitor has already run!");
                // The Exit handler still runs and closes the mutex handle.
                Shutdown();
                return;
            }

            _notifyIcon = (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon)FindResource("NotifyIcon");
            _notifyIcon.DataContext = new ViewModels.NotifyIconViewModel();
            // The window's PowerStatus view model starts the power monitor; the window stays in the tray
            // until it is shown from there or by /show.
            MainWindow = new MainWindow();
            if (new CommandLine().Show)
                MainWindow.Show();
            // Browser's start page shows the window through this service (address in the .config); it is
            // opened on the UI thread, where its calls then run.
            _upsMonitorHost = new ServiceHost(new UpsMonitorService((ViewModels.NotifyIconViewModel)_notifyIcon.DataContext));
            _upsMonitorHost.Open();
        }

        private void App_OnExit(object sender, ExitEventArgs e)
        {
            Logger.Info("The service is done");
            Trace.TraceInformation("The service is done");

            _upsMonitorHost?.Close();
            _notifyIcon?.Dispose();

            // A mutex that is not owned must not be released, as ReleaseMutex would throw; the
            // handle is closed in either case.
            if (_ownsMutex)
                _appMutex.ReleaseMutex();
            _appMutex.Close();
        }


        Hardcodet.Wpf.TaskbarNotification.TaskbarIcon _notifyIcon;
        private ServiceHost _upsMonitorHost;
        private Mutex _appMutex;
        private bool _ownsMutex;
    }
}
