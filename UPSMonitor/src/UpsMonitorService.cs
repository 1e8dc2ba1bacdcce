using System.ServiceModel;
using System.Windows.Input;
using UPSMonitor.ViewModels;

namespace UPSMonitor
{
    /// <summary>
    /// Hosted while the application runs (App_OnStartup; the endpoint is in the .config): Browser's start page shows
    /// and hides the main window through it, as the tray menu's Show and Hide do. The host is opened on the UI
    /// thread, so WCF runs the calls there, through its dispatcher (UseSynchronizationContext).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = true)]
    public class UpsMonitorService : IUpsMonitor
    {
        private readonly NotifyIconViewModel _notifyIcon;

        public UpsMonitorService(NotifyIconViewModel notifyIcon)
        {
            _notifyIcon = notifyIcon;
        }

        public void ShowMainWindow()
        {
            Execute(_notifyIcon.ShowWindowCommand);
        }

        public void HideMainWindow()
        {
            Execute(_notifyIcon.HideWindowCommand);
        }

        private static void Execute(ICommand command)
        {
            if (command.CanExecute(null))
                command.Execute(null);
        }
    }
}
