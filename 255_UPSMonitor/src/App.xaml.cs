using System.Diagnostics;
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
                // Shutdown does not return at once, so the tray icon below is still looked up and
                // the Exit handler still runs.
                Shutdown();
            }

            _notifyIcon = (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon)FindResource("NotifyIcon");
        }

        private void App_OnExit(object sender, ExitEventArgs e)
        {
            Logger.Info("The service is done");
            Trace.TraceInformation("The service is done");

            _notifyIcon?.Dispose();

            // A mutex that is not owned must not be released, as ReleaseMutex would throw; the
            // handle is closed in either case.
            if (_ownsMutex)
                _appMutex.ReleaseMutex();
            _appMutex.Close();
        }


        Hardcodet.Wpf.TaskbarNotification.TaskbarIcon _notifyIcon;
        private Mutex _appMutex;
        private bool _ownsMutex;
    }
}
