/*
 * Handles the connection page's commands for adding, deleting, connecting, disconnecting and
 * saving profiles through the ProfileManager singleton. Most handlers act on the profile whose
 * IsSelected is true, found by GetProfile; saving uses ActiveProfile instead. The CanExecute
 * handlers keep profile changes blocked while an instrument is connected. They also allow
 * disconnect only while no task, analysis or firmware upload is running.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Profile;
using Welnovel.Panel.TaskManager;

namespace Welnovel.Panel.UI.Pages
{
    public partial class ConnectionPageExternalControl
    {
        public ConnectionPageExternalControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returning early leaves CanExecute at its default of false, so adding is disabled in
        /// single-profile mode or when nothing is selected.
        /// </summary>
        private void CommandAddProfileCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ProfileManager.Instance.IsSingleProfileMode)
                return;
            var profile = GetProfile();
            if (profile == null)
                return;
            // Adding is enabled only when the selected profile has no instrument or its instrument
            // is not connected.
            e.CanExecute = profile.Instrument == null ||
                           (profile.Instrument != null && !profile.Instrument.IsConnected);
        }

        private void CommandAddProfileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A new profile starts with one empty session and is marked as a first launch.
            var profile = new Profile.Profile
                              {
                                  Id = SimplePM3.Plugin.Id,
                                  IsFirstLaunch = true
                              };
            profile.Sessions.Items.Add(new Session.Session());
            ProfileManager.Instance.Profiles.Add(profile);
            // The timer fires once after 10 ms because a period of 0 disables repeats. It then
            // sets IsSelected through PanelThreadHelper rather than on the timer's thread.
            new System.Threading.Timer(s => PanelThreadHelper.Invoke((Action) (() => profile.IsSelected = true)))
                .Change(10, 0);
        }

        private void CommanDeleteProfileCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ProfileManager.Instance.IsSingleProfileMode)
                return;
            var profile = GetProfile();
            if (profile == null)
                return;
            e.CanExecute = profile.Instrument == null ||
                           (profile.Instrument != null && !profile.Instrument.IsConnected);
        }

        private void CommandDeleteProfileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The profile is captured before the dialog opens, so the confirm callback removes
            // that same profile even if the selection changes meanwhile.
            var profile = ProfileManager.Instance.Profiles.FirstOrDefault(p => p.IsSelected);
            if (profile == null)
                return;

            MessageHelper.Confirm(Properties.Resources.ConnectionPage_CommandDeletePeripheryConfirmation,
                                  Ph.P(profile.Name), () =>
                                                {
                                                    // Confirming removes the profile and then deletes a
                                                    // Startup-folder shortcut named after it; cancelling
                                                    // does nothing.
                                                    ProfileManager.Instance.RemoveProfile(profile);
                                                    // Remove from Autoload
                                                    try
                                                    {
                                                        string startupFolder =
                                                            Environment.GetFolderPath(
                                                                Environment.SpecialFolder.Startup);
                                                        string lnkFile = profile.Name + ".lnk";
                                                        string shortcutPath = Path.Combine(startupFolder, lnkFile);
                                                        // A missing shortcut is skipped, and any file error
                                                        // is logged and not rethrown, so the profile stays
                                                        // removed.
                                                        if (File.Exists(shortcutPath))
                                                        {
                                                            File.Delete(shortcutPath);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        EventsLogger.Error(this, ex, "{c101a10f-b63f-42e3-9ac2-0d60795fd9c2}");
                                                    }
                                                }, () => { });
        }

        private void CommandConnectCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var profile = GetProfile();
            if (profile == null)
                return;
            // Connecting needs an instrument on the selected profile, and that profile must not
            // already be the active one.
            e.CanExecute = profile.Instrument != null && ProfileManager.Instance.ActiveProfile != profile;
        }

        private void CommandConnectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            EventsLogger.Info(this, "Нажали кнопку Подключения");
            var profile = GetProfile();
            if (profile == null)
                return;
            ProfileManager.Instance.Connect(profile);
        }

        private void CommandDisconnectCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var profile = GetProfile();
            if (profile == null)
                return;
            // Disconnecting is allowed only for the active profile when every task manager is
            // idle, an instrument exists and no processor is analysing or uploading firmware.
            e.CanExecute = ProfileManager.Instance.ActiveProfile == profile &&
                           profile.TaskManagers.All(tm => !tm.IsBusy) && profile.Instrument != null &&
                           profile.AnalysisProcessorManager.Processors.All(p => !p.GetIsAnalysis() && !((profile.Instrument as IFirmwareUploadSupport)?.IsUploading ?? false));
        }

        private void CommandDisconnectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            EventsLogger.Info(this, "Нажали кнопку Отключения");
            ProfileManager.Instance.Disconnect();
        }

        private void CommandSaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save is always enabled, whatever the selection.
            e.CanExecute = true;
        }

        private void CommandSaveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Stores the active profile, which may differ from the selected one.
            StoreManager.StoreSettings(this, ProfileManager.Instance.ActiveProfile);
        }

        private Profile.Profile GetProfile()
        {
            // Returns the first selected profile, or null if none is selected.
            return ProfileManager.Instance.Profiles.FirstOrDefault(p => p.IsSelected);
        }
    }
}
