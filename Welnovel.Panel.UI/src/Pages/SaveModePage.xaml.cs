/*
 * Saves the active profile's instrument settings in three ways: into a method file as a
 * chromatogram package, to the instrument as a named mode, or to the instrument as its
 * configuration. It also manages the selected method file by deleting it, adding it to favorites
 * or proposing a new name. Saving to a file loads or creates the package, picks the session whose
 * project matches the file, and finds stored channels that no selected profile channel matches. If
 * any such channels exist, the user must confirm before they are removed. Profile channels are
 * then merged in and the package is written under impersonation, with an audit entry and a backup
 * first. Scheduled analysis tasks that name the file are refreshed afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Logger;
using Welnovel.GLPLibrary;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Auditing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Profile;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.Session;
using Welnovel.Panel.Session.Helpers;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Helpers;
using Welnovel.Panel.UI.Controls;
using Welnovel.Panel.UI.Properties;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace Welnovel.Panel.UI.Pages
{
    /// <summary>
    /// Логика взаимодействия для SaveModePage.xaml
    /// </summary>
    public partial class SaveModePage : UserControl, IPanelPage
    {
        /// <summary>
        /// Created lazily by Instance; Reset sets it back to null so the next Instance access
        /// builds a fresh page.
        /// </summary>
        private static SaveModePage _instance;
        private UserControl _externalControl;

        public SaveModePage()
        {
            InitializeComponent();
        }

        public static SaveModePage Instance
        {
            get { return _instance ?? (_instance = new SaveModePage()); }
        }

        #region IPanelPage Members

        public FrameworkElement ExternalControl
        {
            get
            {
                // Built once per page with only Cancel visible; Cancel returns to the mode page.
                return _externalControl ?? (_externalControl = new OkCancelExternalControl
                                                               	{
                                                               		OkVisibility = Visibility.Collapsed,
                                                               		Cancel = Cancel
                                                               	});
            }
        }

        public string CurrentHelpKey
        {
            get { return "SaveMode"; }
        }

        /// <summary>
        /// DataContext is cleared later on the UI thread, but the static reference is dropped at
        /// once, so a new page can be created while this one is still clearing.
        /// </summary>
        public void Reset()
        {
            PanelThreadHelper.BeginInvoke(() => DataContext = null);
            _instance = null;
        }
        #endregion

        private void Cancel()
        {
            GlobalCommands.NavigateToMode.Execute(this);
        }

        private void CommandMethodSaveToFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                EventsLogger.Info(this, "CommandSaveMethodToFileExecuted+");

                // These early returns exit before the closing log entry at the end of the method
                // is written.
                var profile = ProfileManager.Instance.ActiveProfile;
                if (profile == null)
                    return;

                if (profile.Instrument == null)
                    return;

                var fileName = ModeMethodSelector.MethodPath;
                // An existing file is fully deserialized so its stored channels and other content
                // survive the save; otherwise an empty package is used.
                ChromatogramPackage package = File.Exists(fileName) ?
                       ChromatogramPackageSerializer.Deserialize(fileName, ChromatogramPackageDepth.FullPackage)
                            : new ChromatogramPackage();

                package.Chromatogram.Provider = fileName;

                var project = ProjectManager.GetProjectPath(fileName);
                // Matches the session's project name to the project derived from the file path,
                // ignoring case; falls back to the first session.
                var session = profile.Sessions.Items.FirstOrDefault(s =>
                                                                    String.Equals(s.AnalyticProjectName, project,
                                                                                  StringComparison
                                                                                      .InvariantCultureIgnoreCase)) ??
                                                                                         profile.Sessions.Items[0];

                // Keeps only initialized profile channels whose Id appears in the session's
                // channel settings string.
                var profileChannels = (from ch in profile.Channels
                                       where ChromatographChannel.GetChannelsStr(session.ChannelsSettings).Contains(ch.Id) && ch.IsInitialized
                                       select ch).ToArray();
                // A stored channel is removed only if IsChannelDeletable allows it and no selected
                // profile channel shares its OriginalId or its name. For example, a stored channel
                // with OriginalId "3" is kept when a profile channel has Id "3", even if the names
                // differ.
                var channelsToDelete = ((from ch in package.Chromatogram.Channels
                                         where IsChannelDeletable(ch)
                                         && profileChannels.All(pch => pch.Id != ch.OriginalId && ChannelNameHelper.GetChannelName(pch) != ch.Name)
                                         select ch).ToArray());

                if (channelsToDelete.Length > 0)
                {                    
                    // Deletion, merge, save and navigation all run inside the confirmation
                    // callback, so nothing is written unless that callback runs.
                    ContentHostingService.Confirm(
                        Properties.Resources.SaveModePage_CommandMethodSave,                        
                        () =>
                        {
                            DelecteChannels(package.Chromatogram.Channels, channelsToDelete);
                            MergeChannelsAndSave(package, profileChannels, profile, fileName);
                            GlobalCommands.NavigateToMode.Execute(this);
                        });                    
                }
                else
                {
                    MergeChannelsAndSave(package, profileChannels, profile, fileName);
                    GlobalCommands.NavigateToMode.Execute(this);
                }

                var scheduler = profile.SchedulerManager?.Scheduler;
                if (scheduler != null)
                {
                    // Matches on the file name without its directory, against either the
                    // instrument method or the method of each task's first sample info. Only the
                    // first match has its analysis time reset, but every match is updated.
                    var tasksToUpdate = scheduler.Events.SelectMany(ev => ev.Tasks).OfType<AnalysisTask>().Where(t => t.SampleInfos[0].InstrumentMethod == Path.GetFileName(fileName) || t.SampleInfos[0].Method == Path.GetFileName(fileName)).ToArray();
                    tasksToUpdate.FirstOrDefault()?.SampleInfos[0].ResetAnalysisTime();
                    tasksToUpdate.ProcessAll(t => t.SampleInfos[0].UpdateAll());
                }
            }
            catch (Exception ex)
            {
                // Catches anything from the steps above, including the scheduler refresh, logs it,
                // and still writes the closing log entry.
                EventsLogger.Error(this, ex, "{AD0B206E-9A7B-484F-A052-39176B169EF9}");
            }

            EventsLogger.Info(this, "CommandSaveMethodToFileExecuted-");
        }

        /// <summary>
        /// Removes the listed channels in order; an exception stops the remaining removals but is
        /// only logged, so the caller goes on to merge and save.
        /// </summary>
        private void DelecteChannels(Channels source, Channel[] channelsToDelete)
        {
            try
            {
                foreach (var item in channelsToDelete)
                    source.Remove(item);
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{5760BC99-5492-4E1A-86D5-B4896259F302}");
            }
        }

        /// <summary>
        /// Copies profile channels into the package, snapshots the instrument mode, records an
        /// audit entry, backs up and then serializes. Any failure shows the user a message instead
        /// of propagating.
        /// </summary>
        private void MergeChannelsAndSave(ChromatogramPackage package, ChromatographChannel[] profileChannels, global::Welnovel.Panel.Profile.Profile profile, string fileName)
        {
            try
            {
                EventsLogger.Info(this, "SaveMethodToFile+");                
                foreach (var profChannel in profileChannels)
                {
                    // Matches either by OriginalId equal to the profile channel's Id or by name. A
                    // profile channel with no match gets a new Channel appended.
                    var ch = package.Chromatogram.Channels.FirstOrDefault(c => c.OriginalId == profChannel.Id || ChannelNameHelper.GetChannelName(profChannel) == c.Name);
                    if (ch == null)
                    {
                        package.Chromatogram.Channels.Add(ch = new Channel());
                    }
                    // The stored id is taken from Param.Id, while matching above and in the caller
                    // compares against the channel's Id.
                    ch.OriginalId = profChannel.Param.Id.ToString();
                    ch.Name = ChannelNameHelper.GetChannelName(profChannel);
                    // Marking the channel permanent makes it a deletion candidate on a later save
                    // if it no longer matches a selected profile channel.
                    ch.IsPermanent = true;
                }
                EventsLogger.Info(this, "SaveMethodToFile profile.Instrument.GetModeXml +");
                package.Chromatogram.InstrumentXml = profile.Instrument.GetModeXml(ModeType.Method);
                EventsLogger.Info(this, "SaveMethodToFile profile.Instrument.GetModeXml -");
                EventsLogger.Info(this, "SaveMethodToFile profile.Instrument.GetModeText +");
                package.Chromatogram.Instrument = profile.Instrument.GetModeText;
                EventsLogger.Info(this, "SaveMethodToFile profile.Instrument.GetModeText -");
                EventsLogger.Info(this, "SaveMethodToFile Impersonate +");

                // The file-system work runs inside the impersonation scope. Whether the file
                // exists before writing decides between a Changed and an Added audit entry.
                using (SecureUser.Impersonate())
                {
                    if (File.Exists(fileName))
                    {
                        EventsLogger.Info(this, "SaveMethodToFile InstrumentAudit.Changed +");
                        InstrumentAudit.Changed(Properties.Resources.SaveMethodLog, fileName);
                        EventsLogger.Info(this, "SaveMethodToFile InstrumentAudit.Changed -");
                    }
                    else
                    {
                        EventsLogger.Info(this, "SaveMethodToFile InstrumentAudit.Added +");
                        InstrumentAudit.Added(Properties.Resources.SaveMethodLog, fileName);
                        EventsLogger.Info(this, "SaveMethodToFile InstrumentAudit.Added -");
                    }
                    EventsLogger.Info(this, "SaveMethodToFile BackupProjectManager.Backup +");
                    // The backup is taken before Serialize overwrites the file.
                    new BackupProjectManager(ProjectManager.GetFullProjectName(fileName)).Backup(fileName);
                    EventsLogger.Info(this, "SaveMethodToFile BackupProjectManager.Backup -");
                    EventsLogger.Info(this, "SaveMethodToFile ChromatogramPackageSerializer.Serialize(package, fileName) +");
                    ChromatogramPackageSerializer.Serialize(package, fileName);
                    EventsLogger.Info(this, "SaveMethodToFile ChromatogramPackageSerializer.Serialize(package, fileName) -");
                }

                EventsLogger.Info(this, "SaveMethodToFile Impersonate -");
            }
            catch (IOException ex)
            {
                // Both handlers show the same message; only the logged identifier differs. The
                // caller still navigates away afterwards.
                ContentHostingService.ShowMessage(string.Format(Properties.Resources.SaveModePage_MergeChannelsAndSave, fileName));
                EventsLogger.Error(this, ex, "{FFEB8E3B-83E0-48D3-B1DB-576B570C397C}");
            }
            catch (Exception ex)
            {
                ContentHostingService.ShowMessage(string.Format(Properties.Resources.SaveModePage_MergeChannelsAndSave, fileName));
                EventsLogger.Error(this, ex, "{727D1058-577F-463E-931C-364891472C3F}");
            }

            EventsLogger.Info(this, "SaveMethodToFile-");
        }

        /// <summary>
        /// MSD and PDA channels are never deletable. Other channels are deletable when permanent or
        /// not integrable, unless the IsSyntetic extra is true. Example: IsPermanent false with
        /// IsIntegrable true gives false, and IsSyntetic true gives false in every case.
        /// </summary>
        private static bool IsChannelDeletable(Channel channel)
        {
            if (channel.DetectorType == "MSD" || channel.DetectorType == "PDA") return false;
            if (channel.IsMsd) return false;
            var e = channel.Extras["IsSyntetic"];

            // The value of the IsSyntetic extra is cast to bool, so a non-bool value throws here.
            return e == null ? channel.IsPermanent || !channel.IsIntegrable : !(bool)e.Value && (channel.IsPermanent || !channel.IsIntegrable);            
        }

        private void CommandSaveToFileCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Saving to a file needs a non-empty method name; the file itself need not exist yet.
            e.CanExecute = !string.IsNullOrEmpty(ModeMethodSelector.Method);
        }

        private void CommandSaveModeToChromatographExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Requires a mode name in the combo box and an instrument that supports saving modes;
            // otherwise the command silently does nothing.
            if (string.IsNullOrEmpty(CbxModeChrom.Text))
                return;

            if (ProfileManager.Instance.ActiveProfile == null)
                return;

            var instrument = ProfileManager.Instance.ActiveProfile.Instrument as IInstrumentSaveModeSupport;
            if (instrument == null)
                return;

            instrument.SaveModeToInstrument(CbxModeChrom.Text);
            GlobalCommands.NavigateToMode.Execute(this);
        }

        private void CommandMethodDeleteFileCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while the page is visible and the method file exists. Errors from the
            // delete below are swallowed.
            e.CanExecute = IsVisible && File.Exists(ModeMethodSelector.MethodPath);
        }

        private void CommandMethodDeleteFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                File.Delete(ModeMethodSelector.MethodPath);
            }
            catch { }
        }


        private void CommandSaveExpertToChromatographExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // ActiveProfile is checked for null here, as in the mode command.
            if (ProfileManager.Instance.ActiveProfile == null)
                return;

            // Instruments without configuration-save support make this command a silent no-op.
            var instrument = ProfileManager.Instance.ActiveProfile.Instrument as IInstrumentSaveConfigSupport;
            if (instrument == null)
                return;

            instrument.SaveConfigToInstrument();
            GlobalCommands.NavigateToMode.Execute(this);
        }

        private void CommandAddToFavoritesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var method = ModeMethodSelector.MethodPath;
                // Adds the full resolved path rather than the bare method name; any failure is
                // ignored.
                FavoritesMethods.Methods.Add(method);
            }
            catch { }
        }

        private void CommandAddToFavoritesCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Allowed only for a non-empty name that is not a rooted path.
            e.CanExecute = !string.IsNullOrEmpty(ModeMethodSelector.Method) && !Path.IsPathRooted(ModeMethodSelector.Method ?? "");
        }

        private void CommandCeateMethodExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ModeMethodSelector.Method = GetNewMethodName();
        }

        private void CommandCreateMethodCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A new name is offered only when no method is selected or the selected one already
            // exists on disk. This prevents replacing an unsaved new name with another.
            e.CanExecute = File.Exists(ModeMethodSelector.MethodPath) || string.IsNullOrEmpty(ModeMethodSelector.Method);
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Resolves the project's method directory from a placeholder "method" name, then asks
        /// Project for a new method path there using the localized base name. It returns that name
        /// without directory or extension.
        /// </summary>
        private string GetNewMethodName()
        {
            var project = ModeMethodSelector.Project;

            var dir = Path.GetDirectoryName(Project.GetNewMethodFullName(project, "method"));
            var name = Properties.Resources.SaveModePage_GetNewMethodName;

            return Path.GetFileNameWithoutExtension(Project.GetNewMethodFullName(dir, name));
        }
    }

    /// <summary>
    /// Decides whether a method value may be edited, returning either a Visibility or a bool
    /// depending on the binding target.
    /// </summary>
    class MethodEditableConverter : ConverterBase<MethodEditableConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var met = value as string;
            // Binding.DoNothing leaves the target's current value in place.
            if (met == null) return Binding.DoNothing;

            // Directory separators count as invalid file-name characters, so any string containing
            // them also leaves the target unchanged.
            if (Path.GetInvalidFileNameChars().Any(ch => met.Contains(ch))) return Binding.DoNothing;

            // Only non-rooted names count as editable, matching the rule used for the favorites
            // command.
            bool editable = !Path.IsPathRooted(met);
            if (targetType == typeof(Visibility))
                return editable ? Visibility.Visible : Visibility.Collapsed;
            
            return editable;
        }
    }
}
