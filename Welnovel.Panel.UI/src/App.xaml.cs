using System;
using System.Windows;
using System.Windows.Input;
using Welnovel.Globals.Executor;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Helpers;
using Welnovel.RouteHelper;

namespace Welnovel.Panel.UI
{
    /// <summary>
    /// The Panel's start. It registers its exe path (CrystallPanels2\Path), from which Welnovel.Panel.Manager's watchdog
    /// restarts a hung Panel, gives the UI helpers the dispatcher and starts the MSD diagnostics,
    /// memory, stage and power watches. ManageWindow runs the Panel from its constructor: it reads the command
    /// line, selects or starts a profile through ProfileManager and shows PanelWindow modally,
    /// again after an emergency restart, until the Panel is closed.
    /// </summary>
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The instrument drivers and Moxa add their routes through Route, which runs route.exe
            // through the globals executor only once it is given here.
            Route.InitSystemExecutor(GlobalExecutor.Instance.Execute);
            RegistryHelper.Register();
            base.OnStartup(e);

            // UI work from other threads, and the command requery that Raise asks for from worker
            // threads, run on the WPF dispatcher.
            PanelThreadHelper.InitDispatcher(action => Dispatcher.Invoke(action), action => Dispatcher.BeginInvoke(action));
            CommandInvalidator.RegisterInvalidator(() => Dispatcher.BeginInvoke((Action)CommandManager.InvalidateRequerySuggested));
            MsdDiagnosticsHelper.SetupDiagnosticsEvents();
            // Past the memory limit the Panel restarts (if MemoryLimitControl allows) when IsCitical,
            // asked again once the running work has finished, still holds.
            MemoryWatcher.OnCriticalMemoryLevel += () => EmergencyRestartHelper.Restart(MemoryWatcher.IsCitical);
            MemoryWatcher.Init();
            StageWatcher.Run();
            // Connects to the power service in the background and keeps reconnecting: an absent
            // service does not hold the start.
            PowerMonitorHelper.Instance.Init();

            new ManageWindow();
            Shutdown();
        }
    }
}
