/*
 * Main panel window. It sets up tablet behaviour (on-screen keyboard, borderless full screen) and
 * hooks a registered window message that triggers a power-off. On closing, it decides whether to
 * ask for a password, refuse while the instrument is busy, confirm and disconnect first, or save
 * settings and exit. SoftClose disconnects the active profile's instrument on a worker thread and
 * then calls Close again, which passes the connected check once the instrument reports
 * disconnected. _closePending, set by Close(true) or a correct password, lets a later Close skip
 * the tablet and instrument checks. TitleConverter builds the window title from the active profile
 * and the entry assembly version.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Threading;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Maintenance;
using Welnovel.Panel.Profile;
using Welnovel.Panel.ServiceOperations;
using Welnovel.Panel.Session;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Controls;
using Welnovel.Panel.UI.Helpers;
using Welnovel.Panel.UI.Pages;
using Welnovel.Account;
using Welnovel.Panel.Auditing;
using Welnovel.Panel.UI.Properties;
using Microsoft.Win32;
using System.Threading;
using System.Runtime.InteropServices;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.UI
{
    /// <summary>
    /// Interaction logic for PanelWindow.xaml
    /// </summary>
    public partial class PanelWindow
    {
        /// <summary>
        /// Set by Close(true) or after a correct tablet password; while true, closing skips the
        /// password prompt, the busy check and the confirmation.
        /// </summary>
        private bool _closePending;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ShutdownBlockReasonCreate(IntPtr hWnd, [MarshalAs(UnmanagedType.LPWStr)] string reason);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ShutdownBlockReasonDestroy(IntPtr hWnd); 

        [DllImport("kernel32.dll")]
        static extern bool SetProcessShutdownParameters(uint dwLevel, uint dwFlags);

        private const string PowerMessage = "PM2MSG_POWEROFF1";

        /// <summary>
        /// Message id that RegisterWindowMessage returns for PowerMessage; the same string yields
        /// the same id in every process, so other programs can send it to this window.
        /// </summary>
        private uint _powerOffMessage;

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint RegisterWindowMessage(string lpString);

        public const int WM_QUERYENDSESSION = 0x0011;

        public const int WM_ENDSESSION = 0x0016;

        public const uint SHUTDOWN_NORETRY = 0x1;


        public PanelWindow()
        {
            // Stores this instance as the main window before the XAML is loaded.
            PanelMainWindowHelper.MainWindow = this;

            InitializeComponent();

            // On a tablet, focusing any text or password box shows the on-screen keyboard and
            // leaving one hides it. GotFocus and LostFocus bubble, so one handler on the window
            // covers every such control.
            if (RegistryHelper.IsTablet)
            {
                GotFocus += (s, a) =>
                {
                    if (a.OriginalSource is TextBox || a.OriginalSource is PasswordBox)
                    {
                        KeyboardHelper.Show();
                    }
                };

                LostFocus += (sender, args) =>
                {
                    if (args.OriginalSource is TextBox || args.OriginalSource is PasswordBox)
                    {
                        KeyboardHelper.Hide();
                    }
                };
            }

            FirmwareServiceProvider.Register(new FirmwaresControl());

            AccountManager.Instance.Owner = this;
            // Error messages from the panel log are forwarded to the instrument audit as errors.
            PanelLog.Init().OnErrorMessage += s => InstrumentAudit.Error(s);

            if (RegistryHelper.IsTablet)
            {
                WindowState = WindowState.Maximized;
                WindowStyle = WindowStyle.None;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            try
            {
                base.OnSourceInitialized(e);

                // The hook needs the HwndSource, which exists only from this point on. A failure
                // here is logged and leaves the window without the power-off hook.
                _powerOffMessage = RegisterWindowMessage(PowerMessage);

                var source = PresentationSource.FromVisual(this) as HwndSource;

                if (source == null)
                {
                    return;
                }

                source.AddHook(WndProc);
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{8F59CF1A-8A9B-4CF7-871D-E9143EF58F7B}");
            }
        }

        /// <summary>
        /// Calls PowerOff only for the registered power-off message. handled is left false, so
        /// every message continues to WPF's other handlers.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                if (msg == _powerOffMessage)
                {
                    PowerMonitorHelper.PowerOff();
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{1E74F43A-566C-442A-AAF7-1D8AB8561BC8}");
            }

            return (IntPtr)100;
        }

        /// <summary>
        /// force marks the close as pending, so MainWindow_OnClosing lets it through without a
        /// password, busy check or confirmation; the command-line ForceClose flag is checked before
        /// this.
        /// </summary>
        public void Close(bool force)
        {
            if (force)
            {
                _closePending = true;
            }

            Close();
        }

        /// <summary>
        /// Logs in only when accounts exist and none is active; the NoLogin command-line flag
        /// disables this.
        /// </summary>
        private void Login()
        {
            if (Welnovel.Panel.Common.Primitives.Helpers.CommandLine.NoLogin)
            {
                return;
            }

            var instance = AccountManager.Instance;

            if (instance.Accounts.Any() && instance.Active == null)
            {
                instance.Login();
            }
        }

        /// <summary>
        /// Order of checks: the ForceClose flag skips everything, including saving settings; next
        /// comes the tablet password, then the busy or connected instrument. Only a close that
        /// passes all of these clears the UI and saves state.
        /// </summary>
        private void MainWindow_OnClosing(object sender, CancelEventArgs e)
        {
            if (Welnovel.Panel.Common.Primitives.Helpers.CommandLine.ForceClose)
            {
                return;
            }

            if (RegistryHelper.IsTablet && !_closePending)
            {
                // This close is cancelled now; the callback closes again with _closePending set
                // only when the entered text matches the expected password.
                ContentHostingService.CheckPassword("ENTER PASSWORD", s =>
                {
                    if (s == "letmebefree")
                    {
                        _closePending = true;
                        Close();
                    }
                });

                e.Cancel = true;

                return;
            }

            if (ProfileManager.Instance.ActiveProfile != null && !_closePending)
            {
                var profile = ProfileManager.Instance.ActiveProfile;

                if (profile != null && profile.Instrument.IsConnected)
                {
                    // While the instrument is locked, a task manager or the scheduler is busy, or
                    // firmware is uploading, closing only minimizes the window.
                    if (profile.Instrument.Stage.Any(s => s == InstrumentStage.Locked) ||
                        profile.TaskManagers.Any(tm => tm.IsBusy) ||
                        profile.SchedulerManager.Scheduler.IsBusy ||
                        (profile.Instrument as IFirmwareUploadSupport)?.IsUploading == true)
                    {
                        WindowState = WindowState.Minimized;
                        e.Cancel = true;

                        return;
                    }

                    // On confirmation, SoftClose disconnects first and closes afterwards; this
                    // close attempt is always cancelled.
                    ContentHostingService.Confirm(Properties.Resources.PanelWindow_ClosePanel, () => SoftClose(profile));
                    e.Cancel = true;

                    return;
                }
            }

            // Queued through BeginInvoke, so the frame content and data context are cleared after
            // this handler returns.
            MainControl.MainFrame.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainControl.MainFrame.Content = null;
                MainControl.DataContext = null;
            }));

            StoreManager.StoreSettings(this, ProfileManager.Instance.ActiveProfile);

            ServiceOperations.ServiceOperations.Instance.Save();

            // If the current user's Winlogon Shell value equals this assembly's path (ignoring
            // case), the panel is acting as the shell, so Explorer is started to leave a desktop
            // after exit.
            var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\Winlogon", false);

            if (key == null)
            {
                return;
            }

            var shell = key.GetValue("Shell") as string;

            if (shell == null)
            {
                return;
            }

            if (string.Compare(shell, Assembly.GetExecutingAssembly().Location, StringComparison.OrdinalIgnoreCase) == 0)
            {
                System.Diagnostics.Process.Start("explorer.exe");
            }
        }

        /// <summary>
        /// Moves the CheckState subscription from the old device to the new one and checks at once,
        /// so operations that are already signaled are shown without waiting for the event.
        /// </summary>
        private void MaintenanceDeviceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is MaintenanceDevice oldValue)
            {
                oldValue.CheckState -= CheckMaintenaceState;
            }

            if (!(e.NewValue is MaintenanceDevice newValue))
            {
                return;
            }

            newValue.CheckState += CheckMaintenaceState;

            CheckMaintenaceState(newValue);
        }

        /// <summary>
        /// When any operation is signaled, navigates to the state page, brings the window forward,
        /// opens maintenance, and writes each signaled operation's description to the audit as an
        /// error.
        /// </summary>
        private void CheckMaintenaceState(MaintenanceDevice device)
        {
            if (!device.Operations.Any(o => o.IsSignaled))
            {
                return;
            }

            GlobalCommands.NavigateToState.Execute(null);
            ShowWindow();

            StatePage.Instance.ActivateMaintenance();

            device.Operations.Where(o => o.IsSignaled).ProcessAll(o => InstrumentAudit.Error(o.Description));
        }

        /// <summary>
        /// A minimized window is always restored to Normal; toggling Topmost raises it without
        /// pinning it on top.
        /// </summary>
        public void ShowWindow()
        {
            if (!IsVisible)
            {
                Show();
            }

            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }

            Activate();

            Topmost = true;
            Topmost = false;

            Focus();
        }

        /// <summary>
        /// Login runs after the first render; any exception it throws is swallowed, so the window
        /// still opens.
        /// </summary>
        private void MainWindowRendered(object sender, EventArgs e)
        {
            try
            {
                Login();
            }
            catch
            {
                // ignored
            }
        }

        private void MainWindowLoaded(object sender, RoutedEventArgs e)
        {
            FocusHelper.SetFocusDummy(FocusDummy);
        }

        /// <summary>
        /// Returns at once. On a worker thread, a connected instrument is disconnected on the panel
        /// thread, and the wait lasts until ConnectedStateChanged fires or 5000 ms pass. The window
        /// then closes through the dispatcher, which runs MainWindow_OnClosing again.
        /// </summary>
        public void SoftClose(Profile.Profile profile)
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                if (profile != null && profile.Instrument.IsConnected)
                {
                    var disconnect = new ManualResetEvent(false);

                    profile.Instrument.ConnectedStateChanged += (o, args) => disconnect.Set();
                    PanelThreadHelper.Invoke(ProfileManager.Instance.Disconnect);

                    disconnect.WaitOne(5000);
                }

                Dispatcher.BeginInvoke(new Action(Close));
            });
        }
    }

    /// <summary>
    /// values[0] must be the profile. Without a profile, instrument or connection, the title is
    /// only the panel name and version. Otherwise, name Lab1, serial A123 and firmware 2.1 give
    /// 'Lab1 [A123] - 2.1 - {Panel} - {version}'. The bracket is dropped when the name equals the
    /// serial ignoring case, and '*' is appended after a restart.
    /// </summary>
    class TitleConverter : MultiConverterBase<TitleConverter>
    {
        private static readonly string Panel = Resources.TitleConverter_Panel;

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var profile = values[0] as Profile.Profile;
            var version = Assembly.GetEntryAssembly()?.GetName().Version;

            if (profile == null || profile.Instrument == null || profile.Connection == null)
            {
                return $"{Panel} - {version}";
            }

            var fwVersion = string.IsNullOrEmpty(profile.Instrument.Version) ? string.Empty : $" - {profile.Instrument.Version}";
            // Uses Instrument.SerialNumber when it is not null, otherwise the connection's serial.
            var isn = profile.Instrument?.SerialNumber ?? profile.Connection.Serial;
            var usn = string.Equals(profile.Name, isn, StringComparison.InvariantCultureIgnoreCase) ? profile.Name : $"{profile.Name} [{isn}]";

            return $"{usn}{fwVersion} - {Panel} - {version}{(Welnovel.Panel.Common.Primitives.Helpers.CommandLine.Restart ? "*" : "")}";
        }
    }
}
