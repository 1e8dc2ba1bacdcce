/*
 * Runs the panel's startup and process lifetime. The constructor stores this window in
 * AppHelper.App, applies command-line options, and selects or starts a profile. It then blocks in
 * RunPanel, which shows PanelWindow modally and rebuilds it after failures. Close and Show,
 * reached through IApp, queue work onto a worker thread and marshal back to the UI dispatcher, so
 * both return true before any window changes. EmergencyException is the signal RunPanel uses to
 * rebuild the panel window without prompting the user.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Maintenance;
using Welnovel.Panel.Profile;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Converter.Logger;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI
{
    /// <summary>
    /// Interaction logic for ManageWindow.xaml
    /// </summary>
    public partial class ManageWindow : IApp
    {
        private readonly ProfileManager _profileManager = ProfileManager.Instance;
        /// <summary>
        /// Longest text shown in the error dialog; the clipboard still receives the full text.
        /// </summary>
        private const int MaxMessageLength = 1000;

        public ManageWindow()
        {
            AppHelper.App = this;

            InitializeComponent();

            if (Welnovel.Panel.Common.Primitives.Helpers.CommandLine.Restart)
            {
                EmergencyRestartHelper.ProcessRestarted();
            }

            // HC is read as a count that is multiplied by 60 into the capacity shared by every
            // CircularBuffer<double>, e.g. HC=5 gives 300; a missing or non-numeric value leaves
            // the capacity unchanged.
            if (int.TryParse(Welnovel.Panel.Common.Primitives.Helpers.CommandLine.HC, out int hc))
            {
                CircularBuffer<double>.Capacity = hc * 60;
            }

            var profile = Welnovel.Panel.Common.Primitives.Helpers.CommandLine.Profile;

            // Called only to touch the singleton Instance, so the maintenance manager exists
            // before any profile is selected or started.
            MaintenanceManager.Instance.ToString();

            // Marks the profile saved in the settings as selected; if no profile matches, none is
            // marked.
            var p = ProfileManager.Instance.Profiles.FirstOrDefault(_ => _.ProfileId == Settings.Default.SelectedProfile);

            if (p != null)
            {
                p.IsSelected = true;
            }

            // A command-line profile takes precedence: with the Settings flag it is only selected,
            // otherwise it is started. Without one, a tablet with at least one profile starts the
            // first listed profile.
            if (!string.IsNullOrEmpty(profile))
            {
                if (Welnovel.Panel.Common.Primitives.Helpers.CommandLine.Settings)
                {
                    var p1 = ProfileManager.Instance.Profiles.FirstOrDefault(_ => _.ProfileId == profile);

                    if (p1 != null)
                    {
                        p1.IsSelected = true;
                    }
                }
                else
                {
                    _profileManager.StartProfile(profile);

                }
            }
            else if (RegistryHelper.IsTablet && _profileManager.Profiles.Any())
            {
                _profileManager.StartProfile(_profileManager.Profiles[0].ProfileId);
            }

            // RunPanel blocks until its loop ends, so this constructor does not return until the
            // panel session is over.
            RunPanel();
        }

        /// <summary>
        /// Shows PanelWindow modally in a loop. tryNext becomes false only after ShowDialog returns
        /// normally. An EmergencyException or a ThreadAbortException leaves it true, so a fresh
        /// PanelWindow is built on the next pass. Any other exception asks the user whether to
        /// retry.
        /// </summary>
        private void RunPanel()
        {
            var tryNext = true;
            PanelWindow panelWindow = null;

            while (tryNext)
            {
                try
                {
                    EventsLogger.Info(this, Properties.Resources.ManageWindow_RunPanel);

                    panelWindow = new PanelWindow();
                    panelWindow.ShowDialog();
                    tryNext = false;
                }
                catch (EmergencyException)
                {
                    // Force-closes so the closing handler's password, busy and confirmation checks
                    // cannot cancel it.
                    panelWindow?.Close(true);
                }
                catch (System.Threading.ThreadAbortException)
                {
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{CE836E7A-338B-410D-A524-75D65465498F}");

                    try
                    {
                        panelWindow?.Close(true);

                        // The clipboard gets the version line plus the full exception. The dialog
                        // shows a 2500-character message as its first 1000 characters, with line
                        // breaks turned into spaces, followed by '...'.
                        var message = EventsLogger.GetVersionMessage() + "\r\n" + e;
                        Clipboard.SetText(message);

                        // Yes retries with a new PanelWindow; any other answer leaves the loop.
                        if (MessageBox.Show(this, message.Length > MaxMessageLength ? message.Substring(0, MaxMessageLength).Replace('\r', ' ').Replace('\n', ' ') + "..." : message, Properties.Resources.ManageWindow_Exception, MessageBoxButton.YesNo, MessageBoxImage.Error) != MessageBoxResult.Yes)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // If the error handling itself fails, the loop ends without asking the
                        // user.
                        EventsLogger.Error(this, ex, "{AA650AA3-EEAC-4D73-B715-87AD1037E388}");

                        Close();
                        break;
                    }
                }
            }

            Close();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Returns true at once; the closing runs later on the dispatcher at ApplicationIdle
        /// priority. Windows are closed newest first, and a PanelWindow goes through SoftClose so
        /// the active profile's connected instrument is disconnected before the window closes.
        /// </summary>
        bool IApp.Close()
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                var current = System.Windows.Application.Current;

                if (current == null)
                {
                    return;
                }

                current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    foreach (var window in current.Windows.OfType<Window>().Reverse())
                    {
                        if (window is PanelWindow panelWindow)
                        {
                            panelWindow.SoftClose(ProfileManager.Instance.ActiveProfile);
                        }
                        else
                        {
                            window.Close();
                        }
                    }
                }));
            });

            return true;
        }

        /// <summary>
        /// Returns at once; the last window in Application.Windows is brought forward later through
        /// PanelThreadHelper.Invoke.
        /// </summary>
        bool IApp.Show()
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                var current = System.Windows.Application.Current;

                if (current == null)
                {
                    return;
                }

                PanelThreadHelper.Invoke(() =>
                {
                    var window = current.Windows[current.Windows.Count - 1];

                    if (window == null)
                    {
                        return;
                    }

                    ActivateWindow(window);
                });
            });

            return true;
        }

        /// <summary>
        /// Minimizing and then restoring forces the window forward. A window that was minimized
        /// comes back as Normal; otherwise its earlier state is kept. Setting Topmost true and then
        /// false lifts it above other windows without leaving it pinned on top.
        /// </summary>
        private void ActivateWindow(Window window)
        {
            if (window == null)
            {
                return;
            }

            var windowState = window.WindowState;

            window.WindowState = WindowState.Minimized;
            window.WindowState = windowState == WindowState.Minimized ? WindowState.Normal : windowState;

            window.Activate();

            window.Topmost = true;
            window.Topmost = false;

            window.Focus();
        }

        public bool Restart()
        {
            // Hands the restart to EmergencyRestartHelper with a null argument and reports success
            // without checking the outcome.
            EmergencyRestartHelper.Restart(null);
            return true;
        }
    }

    /// <summary>
    /// Thrown to make RunPanel force-close the current PanelWindow and open a new one without
    /// showing the error dialog.
    /// </summary>
    public class EmergencyException : Exception
    {
        public EmergencyException()
        {
        }
    }
}
