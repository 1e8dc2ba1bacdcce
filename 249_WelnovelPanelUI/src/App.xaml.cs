using System.Windows;
using Welnovel.Globals.Executor;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.RouteHelper;

namespace Welnovel.Panel.UI
{
    /// <summary>
    /// The Panel's start. It registers its exe path (CrystallPanels2\Path), from which 172's watchdog
    /// restarts a hung Panel. ManageWindow runs the Panel from its constructor: it reads the command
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

            new ManageWindow();
            Shutdown();
        }
    }
}
