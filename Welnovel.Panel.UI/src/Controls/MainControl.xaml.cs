using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Common.Services;
using Welnovel.Panel.IPC;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using Welnovel.Panel.Periphery.Common.Ui.Helpers;
using Welnovel.Panel.Periphery.Processor;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Profile;
using Welnovel.Panel.Profile.Passport;
using Welnovel.Panel.ModBus.UI.Helpers;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.UI;
using Welnovel.Panel.Scheduler.UI.Helpers;
using Welnovel.Panel.Session;
using Welnovel.Panel.TaskManager;
using Welnovel.Panel.TaskManager.Helpers;
using SampleInfoHelper = Welnovel.Panel.TaskManager.Helpers.SampleInfoHelper;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Common.Controls;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Helpers;
using Welnovel.Panel.UI.Pages;
using Welnovel.Panel.UI.ToolbarControls;
using Welnovel.Converter.Logger;
using Welnovel.Panel.UI.Properties;
using MenuItem = System.Windows.Controls.MenuItem;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;

namespace Welnovel.Panel.UI.Controls
{
    public partial class MainControl : UserControl, IPopupMessageService, IPanelMessages, IEditService, IProgressViewer, INotifyPropertyChanged, IProgressViewerEx
    {
        #region Properties

        public static readonly DependencyProperty ToolbarSettingsManagerProperty = DependencyProperty.Register("ToolbarSettingsManager", typeof (ToolbarSettingsManager), typeof (MainControl), new PropertyMetadata(null));

        public ToolbarSettingsManager ToolbarSettingsManager
        {
            get { return (ToolbarSettingsManager) GetValue(ToolbarSettingsManagerProperty); }
            set { SetValue(ToolbarSettingsManagerProperty, value); }
        }

        #endregion

        #region Fields

        private Timer _historyTimer;
        private const string Cheat = "Cheat";
        private readonly bool[] _passportFilled = new bool[5];

        #endregion
        
        public MainControl()
        {
            ToolbarSettingsManager = new ToolbarSettingsManager();
            ToolbarSettingsManager.Deserialize(Settings.Default.LeftToolbar, ToolbarSettingsManager.LeftBar);
            ToolbarSettingsManager.Deserialize(Settings.Default.UpToolbar, ToolbarSettingsManager.UpBar);
            var app = Application.Current;
            if (app != null)
                app.Exit += (sender, args) =>
                                {
                                    Settings.Default.LeftToolbar = ToolbarSettingsManager.Serialize(ToolbarSettingsManager.LeftBar);
                                    Settings.Default.UpToolbar = ToolbarSettingsManager.Serialize(ToolbarSettingsManager.UpBar);
                                    Settings.Default.Save();
                                };
            InitializeComponent();

            // Templates come from this control's resources so plugin UIs can use them; any key not
            // present leaves the helper holding null.
            PeripheryPluginUiHelper.ProjectTemplate = Resources["ProjectTemplate"] as DataTemplate;
            PeripheryPluginUiHelper.MethodViewTemplate = Resources["MethodViewTemplate"] as DataTemplate;
            PeripheryPluginUiHelper.MethodSelectorTemplate = Resources["MethodSelectorTemplate"] as DataTemplate;
            PeripheryPluginUiHelper.ChannelTemplate = Resources["ChannelTemplate"] as DataTemplate;
            PeripheryPluginUiHelper.ChannelsSelectorTemplate = Resources["ChannelsSelectorTemplate"] as DataTemplate;
            PeripheryPluginUiHelper.ChannelsViewTemplate = Resources["ChannelsViewTemplate"] as DataTemplate;
            PeripheryPluginUiHelper.CommentTemplate = Resources["CommentTemplate"] as DataTemplate;
            PeripheryPluginUiHelper.MethodListTemplate = Resources["MethodListTemplate"] as DataTemplate;
            PeripheryPluginUiHelper.InstrumentMethodViewTemplate = Resources["InstrumentMethodViewTemplateOld"] as DataTemplate;
            PeripheryPluginUiHelper.InstrumentMethodListTemplate = Resources["InstrumentMethodListTemplateOld"] as DataTemplate;
            ModBusTemplateHelper.ParamSelectorTemplate = Resources["ParamSelectorTemplate"] as DataTemplate;
            PeripheralUiHelper.ProjectEditorTemplate = Resources["ProjectTemplate"] as DataTemplate;
            PeripheralUiHelper.ProjectViewTemplate = Resources["ProjectViewTemplate"] as DataTemplate;
            PeripheralUiHelper.MethodViewTemplate = Resources["MethodViewTemplate"] as DataTemplate;
            PeripheralUiHelper.MethodSelectorTemplate = Resources["MethodSelectorTemplate"] as DataTemplate;
            PeripheralUiHelper.ChannelTemplate = Resources["ChannelTemplate"] as DataTemplate;
            PeripheralUiHelper.ChannelsSelectorTemplate = Resources["ChannelsSelectorTemplate"] as DataTemplate;
            PeripheralUiHelper.ChannelsViewTemplate = Resources["ChannelsViewTemplate"] as DataTemplate;
            PeripheralUiHelper.CommentTemplate = Resources["CommentTemplate"] as DataTemplate;
            PeripheralUiHelper.MethodViewTemplate = Resources["MethodViewTemplate"] as DataTemplate;
            PeripheralUiHelper.MethodListTemplate = Resources["MethodListTemplate"] as DataTemplate;
            PeripheralUiHelper.InstrumentMethodViewTemplate = Resources["InstrumentMethodViewTemplate"] as DataTemplate;
            PeripheralUiHelper.InstrumentMethodListTemplate = Resources["InstrumentMethodListTemplate"] as DataTemplate;
            PeripheralUiHelper.UniversalProjectTemplate = Resources["UniversalProjectTemplate"] as DataTemplate;
            PeripheralUiHelper.UniversalMethodViewTemplate = Resources["UniversalMethodViewTemplate"] as DataTemplate;

            ProfileManager.Instance.OnConnect += ProfileConnect;
            ProfileManager.Instance.OnDisconnect += ProfileDisconnect;

            // Touching the singleton forces the plugin manager to be created before any profile
            // connects.
            PeripheryPluginManager.Instance.ToString(); // init

            // A profile that was already connected, or single-profile mode, gets the connect
            // handling now, because OnConnect will not fire again for it.
            if (ProfileManager.Instance.ActiveProfile != null && ProfileManager.Instance.ActiveProfile.Instrument != null)
                if (ProfileManager.Instance.ActiveProfile.Instrument.IsConnected || ProfileManager.Instance.IsSingleProfileMode)
                    ProfileConnect(null, null);

            GlobalFlagsManager.Instance.PropertyChanged += (sender, args) =>
                                                               {
                                                                   if (args.PropertyName == "NewScheduler")
                                                                       GlobalCommands.NavigateToState.Execute(null);
                                                               };
        }

        #region ProfileConnect/Disconnect

        /// <summary>
        /// Scheduler state is reset before the guards, so it is cleared even when no profile or
        /// instrument remains.
        /// </summary>
        private void ProfileDisconnect(object sender, EventArgs e)
        {
            SchedulerPage.Instance.Reset();
            PanelThreadHelper.BeginInvoke(FillToolbar);

            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) 
                return;
            var instrument = profile.Instrument;
            if (instrument == null) 
                return;
            instrument.ConnectedStateChanged -= ConnectedStateChanged;
            // Stops the one-second history sampling; the field is set to null so a later connect
            // creates a fresh timer.
            if (_historyTimer != null)
                _historyTimer.Dispose();
            _historyTimer = null;
            LastMethodHelper.Instance.LastMethod = null;
        }

        private void ProfileConnect(object sender, EventArgs e)
        {
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null) 
                return;
            var instrument = profile.Instrument;
            if (instrument == null)
                return;

            PanelThreadHelper.BeginInvoke(FillToolbar);

            // Fires at once and then every 1000 ms, giving one history sample per channel per
            // second.
            _historyTimer = new Timer(HistoryUpdate);
            _historyTimer.Change(0, 1000);

            // Removing before adding keeps a single subscription when connect is raised more than
            // once for the same instrument.
            instrument.ConnectedStateChanged -= ConnectedStateChanged;
            instrument.ConnectedStateChanged += ConnectedStateChanged;

            var firmwareSupport = instrument as IFirmwareUploadSupport;
            if (firmwareSupport != null)
            {
                // Uploading turns on God mode and opens the firmware tab before the upload starts
                // on a worker thread, because the upload reports into that tab's control.
                InstrumentPeripheralFirmwareService.SetUploadDelegate(
                    (param, bytes) =>
                        {
                            GlobalCommands.NavigateToConfig.Execute(null);
                            GlobalFlagsManager.Instance.GodMode = true;
                            ConfigPage.Instance.TiFirmwares.IsSelected = true;
                            PanelThreadHelper.QueueUserWorkItem(() => firmwareSupport.Upload(param.Id.DeviceId, param.Id.DeviceNumber, bytes, ConfigPage.Instance.FirmwaresControl));
                        });
            }
            else
            {
                InstrumentPeripheralFirmwareService.SetUploadDelegate(
                    (param, bytes) => MessageHelper.PopupMessage(
                        "Прошивка не поддерживается", Ph.P(),
                        0xffff0000));
            }
            
            // Applies the current connection state straight away, so the page matches the
            // instrument without waiting for the next change event.
            ConnectedStateChanged(instrument, null);
        }

        private void ConnectedStateChanged(object sender, EventArgs e)
        {
            // The instrument can raise this from any thread; navigation has to happen on the UI
            // thread.
            PanelThreadHelper.BeginInvoke(() =>
                                              {
                                                  var instrument = sender as IInstrument;
                                                  if (instrument == null)
                                                      return;

                                                  if (instrument.IsConnected)
                                                      GlobalCommands.NavigateToState.Execute(null);
                                                  else
                                                  {
                                                      // When disconnected, stays on the connection or
                                                      // profiles page if one is already shown, so the user
                                                      // is not pulled away from setting up a connection.
                                                      if (Equals(GlobalCommands.NavigationService.Content, ConnectionPage.Instance) ||
                                                          Equals(GlobalCommands.NavigationService.Content, ProfilesPage.Instance))
                                                          return;
                                                      GlobalCommands.NavigateToProfiles.Execute(null);
                                                      SchedulerPage.Instance.Reset();
                                                  }
                                              });
        }

        private void HistoryUpdate(object state)
        {
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
                return;

            // Runs on a thread-pool timer thread, not the UI thread; the channel list is copied
            // with ToArray so a change to it during the pass does not break enumeration.
            Parallel.ForEach(profile.Channels.ToArray().Where(ch => ch.Param != null), ch =>
                                                            {
                                                                var p = ch.Param;
                                                                try
                                                                {
                                                                    var values = (p.Measured ?? p.Controlled) as IEnumerable;

                                                                    var measured = values != null
                                                                                       ? Convert.ToDouble(values.OfType<object>().FirstOrDefault(),
                                                                                                          CultureInfo.InvariantCulture)
                                                                                       : Convert.ToSingle(p.Measured,
                                                                                                          CultureInfo.InvariantCulture);
                                                                    ch.History.Add(measured);
                                                                    // Channels without a controlled value record NaN, so
                                                                    // both histories gain one entry per tick and stay
                                                                    // the same length.
                                                                    ch.ControlledHistory.Add(p.Controlled == null ? double.NaN : ParamValueHelper.GetValue<float>(p, pp => pp.Controlled));
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    EventsLogger.Error(this, ex, "{60CE4997-5D7A-4312-9842-66B740A9E3B2}");
                                                                }
                                                            });
        }

        #endregion

        #region Page management

        private void MainFrameLoaded(object sender, RoutedEventArgs e)
        {
            var frame = sender as ContentControl;
            if (frame == null)
                return;

            GlobalCommands.SetNavigationService(frame);
            SetInputBindings();

            // Start page order: state page if already connected; find page if there are no
            // profiles or a search was asked for on the command line; connections page for the
            // settings switch; otherwise the profiles list.
            if (ProfileManager.Instance.ActiveProfile != null && ProfileManager.Instance.ActiveProfile.Instrument != null && ProfileManager.Instance.ActiveProfile.Instrument.IsConnected)
                GlobalCommands.NavigateToState.Execute(null);
            else if (ProfileManager.Instance.Profiles.Count == 0 || CommandLine.Search)
                GlobalCommands.NavigateToFind.Execute(null);
            else if (CommandLine.Settings)
                GlobalCommands.NavigateToConnections.Execute(null);
            else
                GlobalCommands.NavigateToProfiles.Execute(null);
        }

        private void SetInputBindings()
        {
            // Bindings go on the window so the hotkeys work whatever page has focus; without a
            // parent window none are added.
            var window = VisualTreeHelperExtension.GetVisualParent<Window>(this);
            if (window == null)
                return;

            // Ctrl+E, Ctrl+Alt+F3 and Ctrl+Alt+F5 all toggle the same command.
            window.InputBindings.Add(new KeyBinding(GlobalCommands.GodMode, Key.E, ModifierKeys.Control));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.GodMode, Key.F3, ModifierKeys.Alt | ModifierKeys.Control));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.GodMode, Key.F5, ModifierKeys.Alt | ModifierKeys.Control));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.EnableMnemoEdit, Key.M, ModifierKeys.Alt | ModifierKeys.Control));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.CommandHelp, Key.F1, ModifierKeys.None));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.NavigateToServiceOperationsCommand, Key.S, ModifierKeys.Alt | ModifierKeys.Control));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.ShowLogFolder, Key.L, ModifierKeys.Alt | ModifierKeys.Control));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.LaunchLogViewer, Key.L, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.LaunchLogViewerFull, Key.F, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.ExportLog, Key.E, ModifierKeys.Alt | ModifierKeys.Control));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.CommandShowMemory, Key.M, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.CommandRestart, Key.R, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.CommandShowVersions, Key.V, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.CommandLogInFar, Key.F, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.CommandShowOccupators, Key.U, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.ShowServers, Key.S, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.CommandFreeConnection, Key.P, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.CommandVersionsInfo, Key.F1, ModifierKeys.Control));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.CommandEatMemory, Key.F12, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.CommandChangeLocale, Key.L, ModifierKeys.Control));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.ShowDiagnosticsLogFolder, Key.D, ModifierKeys.Alt | ModifierKeys.Control));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.ShowDiagnosticsLogFolderInFar, Key.D, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.SecretModeCommand, Key.G, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));
            window.InputBindings.Add(new KeyBinding(GlobalCommands.RebootGuiCommand, Key.R, ModifierKeys.Alt | ModifierKeys.Control));
        }

        #endregion

        #region Main Control Loading
        private void MainControlLoaded(object sender, RoutedEventArgs e)
        {
            ContentHostingService.SetHostControl(HostControl);
            MessageHelper.Init(this, this);
            ProgressHelper.RegisterProgressViewer(this);
            ProgressHelperEx.RegisterProgressViewer(this);
            PopupMessageService.SetMessageDelegate((s, c) =>
                                                       {
                                                           PanelThreadHelper.BeginInvoke(() =>
                                                                                             {
                                                                                                 // The colour is packed as 0xAARRGGBB; on a
                                                                                                 // little-endian machine GetBytes puts blue first, so
                                                                                                 // byte 3 is alpha and byte 0 is blue. For example
                                                                                                 // 0xffff0000 gives opaque red.
                                                                                                 var bytes = BitConverter.GetBytes(c).ToArray();
                                                                                                 TbxPopupMessage.Foreground = new SolidColorBrush(Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]));
                                                                                                 TbxPopupMessage.Text = s;
                                                                                             });
                                                       });

            FillToolbar();
            VersionCheck.CheckNewVersion();
        }
        #endregion

        #region Toolbar

        /// <summary>
        /// Fills the left and upper bars with a button for each toolbar control their lines name.
        /// The periphery page gets one button per task manager of the active profile, since its
        /// command reads the task manager from the DataContext of the button passed to it.
        /// </summary>
        private void FillToolbar()
        {
            FillBar(stackPanel, ToolbarSettingsManager.LeftBar);
            FillBar(upPanel, ToolbarSettingsManager.UpBar);
        }

        private void FillBar(StackPanel panel, ObservableCollection<string> bar)
        {
            panel.Children.Clear();
            var profile = ProfileManager.Instance.ActiveProfile;
            foreach (var control in ToolbarSettingsManager.Arrange(ToolbarCommand.Controls, bar).OfType<ToolbarCommand>())
            {
                var command = control.Command;
                var contexts = command != GlobalCommands.NavigateToPeripheryPage
                                   ? new object[] { null }
                                   : profile == null ? new object[0] : profile.TaskManagers.Cast<object>().ToArray();
                foreach (var context in contexts)
                {
                    var button = new Button { Command = command, Content = (command as SimpleCommand)?.Text ?? control.ControlName };
                    if (context != null)
                        button.DataContext = context;
                    button.CommandParameter = button;
                    panel.Children.Add(button);
                }
            }
        }

        #endregion

        #region Task Manager in use test

        private bool IsTaskManagerUsed(string pluginId, string taskManagerSettings, Profile.Profile profile)
        {
            var tm = TaskManager.TaskManager.Deserialize(taskManagerSettings);
            var plugin = PeripheryPluginManager.Instance[pluginId];
            if (tm == null || plugin == null)
                return false;

            tm.Instrument = profile.Instrument;
            // test for active plugin type
            if (plugin is IActivePeripheryPlugin)
                return true;

            plugin.Init(new PeripheryPluginMaster(tm, profile.Instrument as IPeripheryPluginMasterInstrument, tm), pluginId);
            
            // In use when any scheduled event yields at least one sample for this plugin.
            return tm.Events.Any(e => plugin.GetSamples(e.PluginSettings).Any());
        }

        #endregion

        #region Channels logic

        private void FrameDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateFrameDataContext(MainFrame);
        }

        private static void UpdateFrameDataContext(ContentControl frame)
        {
            var element = frame.Content as FrameworkElement;
            if (element == null)
                return;
            element.DataContext = frame.DataContext;
        }

        /// <summary>
        /// Runs when the data context changes; handlers come off the old state before going on the
        /// new one, so an instrument that stays in use is not subscribed twice.
        /// </summary>
        private void StateChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldState = e.OldValue as ChromatographState<Profile.Profile>;
            var newState = e.NewValue as ChromatographState<Profile.Profile>;

            if (oldState != null)
            {
                oldState.Owner.Passports.ProcessAll(p => p.IsGuiActive = false);
                oldState.Instrument.StageChanged -= InstrumentStageChanged;
                oldState.Instrument.Started -= Stopped;
                oldState.Instrument.Stopped -= Stopped;
                oldState.Owner.OldSchedulerNeeded -= OldSchedulerNeeded;
                oldState.Owner.IpcPaasportInfoChanged -= IpcPassportInfoChanged;
                var peripherySupport = oldState.Instrument as IPeripherySupport;
                if (peripherySupport != null)
                {
                    peripherySupport.PeripheryLost -= PeripheryLost;
                    peripherySupport.PeripheryConnected -= PeripheryConnected;
                }
                var trialSupport = oldState.Instrument as ITrialSupport;
                if (trialSupport != null)
                {
                    trialSupport.PasswordRequired -= GetAndSendPassword;
                    trialSupport.TrialPeriodExpired -= TrialPeriodExpired;
                }
                var firmwareSupport = oldState.Instrument as IFirmwareUploadSupport;
                if (firmwareSupport != null)
                {
                    firmwareSupport.NeedFirmwareServices -= GetFirmwareServices;
                }
            }

            if (newState != null)
            {
                // Only passports of the state shown are marked as active in the GUI.
                newState.Owner.Passports.ProcessAll(p => p.IsGuiActive = true);
                newState.Instrument.StageChanged += InstrumentStageChanged;
                // Both start and stop just refresh command availability, so one handler serves
                // both.
                newState.Instrument.Started += Stopped;
                newState.Instrument.Stopped += Stopped;
                newState.Owner.OldSchedulerNeeded += OldSchedulerNeeded;
                newState.Owner.IpcPaasportInfoChanged += IpcPassportInfoChanged;
                var peripherySupport = newState.Instrument as IPeripherySupport;
                if (peripherySupport != null)
                {
                    peripherySupport.PeripheryLost += PeripheryLost;
                    peripherySupport.PeripheryConnected += PeripheryConnected;
                }
                var trialSupport = newState.Instrument as ITrialSupport;
                if (trialSupport != null)
                {
                    trialSupport.PasswordRequired += GetAndSendPassword;
                    trialSupport.TrialPeriodExpired += TrialPeriodExpired;
                }
                var firmwareSupport = newState.Instrument as IFirmwareUploadSupport;
                if (firmwareSupport != null)
                {
                    firmwareSupport.NeedFirmwareServices += GetFirmwareServices;
                }
            }
        }

        private void OldSchedulerNeeded(Profile.Profile obj)
        {
            PanelThreadHelper.BeginInvoke(()=>
                                              {
                                                  GlobalCommands.NavigateToState.Execute(null);
                                              });
        }

        private void TrialPeriodExpired(ITrialSupport arg1, TimeSpan span)
        {
            PanelThreadHelper.QueueUserWorkItem(() => PanelThreadHelper.Invoke(()
                                                                               => MessageHelper.ShowMessage(Properties.Resources.TrialDays, 
                                                                                                            Ph.P(span.TotalDays))));
        }

        private void IpcPassportInfoChanged(Profile.Profile profile, Session.Session session, PassportInfo passportInfo)
        {
            PanelThreadHelper.BeginInvoke(
                () =>
                    {
                        // Here session.StartChannel indexes the array directly with no minus one,
                        // while the stage handler subtracts one; the array has 5 slots, so indices
                        // 0 to 4 are the only valid ones.
                        _passportFilled[session.StartChannel] = true;
                        var confirm = HostControl.HostedContent as ConfirmControl;
                        if (confirm == null)
                            return;
                        if (!(confirm.EditorControl is PassportControl))
                            return;
                        confirm.Confirm();
                    });
        }

        private IFirmwareService GetFirmwareServices()
        {
            // God mode is switched on before the tab opens; the firmware control is returned at
            // once while navigation is still queued.
            GlobalFlagsManager.Instance.GodMode = true;

            PanelThreadHelper.BeginInvoke(() =>
                                              {
                                                  GlobalCommands.NavigateToConfig.Execute(null);
                                                  ConfigPage.Instance.ActivateFirmwareTab();
                                              });
            return ConfigPage.Instance.FirmwaresControl;
        }

        private void GetAndSendPassword(ITrialSupport instrument)
        {
            // Blocks the calling thread until the confirmation has been queued on the UI thread.
            Dispatcher.Invoke(new Action(() => ContentHostingService.Confirm(Properties.Resources.MainControl_GetAndSendPassword_Ознакомительный_период_окончен__Введите_код_активации_, () => instrument.SendPassword(CheatPassword.TrialServerPassword()),
                                                                             ContentHostingService.Hide)));
        }

        private void InstrumentStageChanged(IInstrument sender, StageChangedEventArgs e)
        {
            PanelThreadHelper.BeginInvoke(() =>
                                              {
                                                  // Analysis is flagged only while the stage is
                                                  // SystemReady; any other stage clears the flag.
                                                  IsAnalysisFlagProvider.Istance.SetIsAnalysis(e.NewStage == InstrumentStage.SystemReady);
                                                  var profile = ProfileManager.Instance.ActiveProfile;
                                                  // Skips the prompt when no profile is active,
                                                  // filling is off, a task manager or the scheduler is
                                                  // busy, or on a tablet; runs started that way never
                                                  // ask for a record.
                                                  if (profile == null || !profile.IsPassportFillingActive ||
                                                      profile.TaskManagers.Any(tm => tm.IsBusy) ||
                                                      profile.SchedulerManager.IsBusy ||
                                                      RegistryHelper.IsTablet)
                                                      return;

                                                  // здесь же обрабатываем передачу паспорта 

                                                  PanelThreadHelper.QueueUserWorkItem(() =>
                                                                                          {
                                                                                              var oldStage = e.OldStage;
                                                                                              var newStage = e.NewStage;
                                                                                              var channel = e.StartChannel;

                                                                                              // Acts only on the transition into RunLocked; a
                                                                                              // repeated RunLocked notice for a channel that is
                                                                                              // already locked does nothing, so one run asks for
                                                                                              // its record once.
                                                                                              if (newStage != InstrumentStage.RunLocked || oldStage == InstrumentStage.RunLocked)
                                                                                                  return;
                                                                                              // паспорт уже был передан с другого клиента 
                                                                                              if (_passportFilled[channel - 1] == true)
                                                                                              {
                                                                                                  _passportFilled[channel - 1] = false;
                                                                                                  return;
                                                                                              }

                                                                                              var instrument = sender as IPassportPermition;
                                                                                              if (instrument != null)
                                                                                                  instrument.Lock(channel);
                                                                                              // Serialises passport prompts: a second channel
                                                                                              // locking while one prompt is open waits here until
                                                                                              // the first is confirmed, so only one passport
                                                                                              // editor is hosted at a time.
                                                                                              lock (this)
                                                                                              {
                                                                                                  ManualResetEvent confirmation = null;
                                                                                                  Action onConfirm = () =>
                                                                                                                         {
                                                                                                                             // Marks the record as sent and releases the channel
                                                                                                                             // lock taken before the prompt; without Unlock the
                                                                                                                             // run stays held on RunLocked.
                                                                                                                             _passportFilled[channel - 1] = true;
                                                                                                                             if (instrument != null)
                                                                                                                                 instrument.Unlock(channel);                                                                                                                             
                                                                                                                         };
                                                                                                  // Confirm returns the event that the wait below
                                                                                                  // blocks on; it is built on the dispatcher because
                                                                                                  // the editor is a WPF control.
                                                                                                  Dispatcher.Invoke(new Action(() => confirmation = ContentHostingService.Confirm(string.Format(Properties.Resources.MainControl_Passport, channel), onConfirm, null, new PassportControl
                                                                                                                               {
                                                                                                                                   DataContext = profile.Passports[channel - 1],
                                                                                                                                   Margin = new Thickness(0, 30, 0, 30)
                                                                                                                               })));
                                                                                                  // A null event means no dialog was shown, so there
                                                                                                  // is nothing to wait for and the channel stays
                                                                                                  // locked by the call above.
                                                                                                  if (confirmation == null)
                                                                                                      return;
                                                                                                  confirmation.WaitOne();
                                                                                              }
                                                                                          });
                                              });
        }

        private void Stopped(object arg1, InstrumentMultiStartEventArgs instrumentMultiStartEventArgs)
        {
            EventsLogger.Debug(this, "InstrumentStarted+");
            CommandInvalidator.Raise();
            EventsLogger.Debug(this, "InstrumentStarted-");
        }

        private void PeripheryConnected(IPeripherySupport arg1, IPeripheryPlugin arg2, string arg3)
        {
            CommandInvalidator.Raise();
            PanelThreadHelper.BeginInvoke(FillToolbar);
        }

        private void PeripheryLost(IPeripherySupport instrument, IPeripheryPlugin plugin, bool change)
        {
                                             PanelThreadHelper.BeginInvoke(FillToolbar);
                                             if (ProfileManager.Instance.ActiveProfile == null)
                                                 return;
                                             // Periphery loss is ignored when the instrument
                                             // itself is offline or a task manager is busy; only
                                             // then does the user leave the periphery page.
                                             if (!ProfileManager.Instance.ActiveProfile.Instrument.IsConnected)
                                                 return;
                                             if (ProfileManager.Instance.ActiveProfile.TaskManagers.Any(tm => tm.IsBusy))
                                                 return;
                                             Dispatcher.BeginInvoke(new Action(() =>
                                                                                   {
                                                                                       if (MainFrame.Content is PeripheryPage)
                                                                                           GlobalCommands.NavigateToState.Execute(null);
                                                                                   }));
                                         }

        private void ChannelOpened(object sender, EventArgs e)
        {
            var box = sender as ComboBox;
            if (box == null)
                return;
            // The list is rebuilt on every open, so it shows only channels that are initialized
            // and integrable at that moment.
            box.ItemsSource = ProfileManager.Instance.ActiveProfile.State.Channels.Where(ch => ch.IsInitialized && ch.Integrable).Select(ChannelNameHelper.GetChannelName);
        }

        private void MethodSelected1(FrameworkElement sender, string method)
        {
            var sampleInfo = sender.DataContext as SampleInfo;
            if (sampleInfo == null)
                return;
            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
                return;

            PanelThreadHelper.QueueUserWorkItem(() =>
                                                    {
                                                        SampleInfoHelper.LoadFromChromatogram(sampleInfo,
                                                                                              method,
                                                                                              s => ChannelIdGetter(profile, s),
                                                                                              s => ProfileManager.Instance.ActiveProfile.Instrument.GetModeAnalysisTime(s, 1));
                                                    });
        }

        private void OldInstrumentMethodSelected(FrameworkElement sender, string method)
        {
            var sampleInfo = sender.DataContext as SampleInfo;
            if (sampleInfo == null)
                return;
            // Only the analysis time is copied from a scratch record, leaving the rest of the
            // bound sample unchanged.
            var newSampleInfo = new SampleInfo();
            SampleInfoHelper.LoadFromChromatogram(newSampleInfo,
                                                  method,
                                                  s => s,
                                                  s => ProfileManager.Instance.ActiveProfile.Instrument.GetModeAnalysisTime(s, 1));
            sampleInfo.AnalysisTime = newSampleInfo.AnalysisTime;
        }

        /// <summary>
        /// Accepts either a channel id or its display name; an unknown value comes back unchanged.
        /// </summary>
        private string ChannelIdGetter(Profile.Profile profile, string s)
        {
            var ch = profile.Channels.Where(c => c.IsInitialized).FirstOrDefault(c => c.Id == s || ChannelNameHelper.GetChannelName(c) == s);
            if (ch != null)
                return ch.Id;
            return s;
        }

        #endregion

        private void ButtonPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragDrop.DoDragDrop(this, Cheat, DragDropEffects.All);

        }

        private void ButtonDrop(object sender, DragEventArgs e)
        {
            // Dropping the dragged marker toggles God mode, so each drop switches it on or off.
            GlobalFlagsManager.Instance.GodMode = !GlobalFlagsManager.Instance.GodMode;
        }


        public IPopupMessageService MessageService
        {
            get { return this; }
        }

        public IEditService EditService
        {
            get { return this; }
        }

        void IPanelMessages.Confirm(string message, string[] messageParams, Action confirmAction, Action notConfirmAction, object editorControl, int autoAnswerTime)
        {
            ContentHostingService.Confirm(string.Format(message, messageParams), confirmAction, notConfirmAction, editorControl as FrameworkElement, autoAnswerTime);
        }

        void IPanelMessages.ShowMessage(string message, string[] messageParams, Action onOk)
        {
            ContentHostingService.ShowMessage(string.Format(message, messageParams), onOk);
        }

        void IPopupMessageService.ShowMessage(string message, string[] messageParams, uint color)
        {
            PopupMessageService.ShowMessage(string.Format(message, messageParams), color);
        }

        private void ChannelsSelectorContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void ChannelsSelectorActivityChanged(ChanelsSelector sender, ChromatographChannel obj)
        {
        }

        /// <summary>
        /// Blocks the caller until the editor exits, so it must not be called on the UI thread,
        /// since the Invoke plus wait would deadlock.
        /// </summary>
        public bool Edit(string editorTitle, IEnumerable<IEditableItem> items)
        {
            EditorControl content = null;
            var mevent = new ManualResetEvent(false);
            // The event is created unsignalled, so this Reset does not change it.
            mevent.Reset();
            Dispatcher.Invoke(new Action(() =>
            {
                content = new EditorControl
                          {
                              Title = editorTitle,
                              EditableItems = items
                          };
                content.Exited += () => mevent.Set();
                ContentHostingService.Show(content);
            }));
            mevent.WaitOne();
            return content.Confirm;
        }


        /// <summary>
        /// Blocks like Edit; the same object is returned after the user closes the control, with
        /// any changes the control made to it.
        /// </summary>
        public Interactivity Interaction(Interactivity interactivity)
        {
            InteractionControl content = null;
            var mevent = new ManualResetEvent(false);
            mevent.Reset();
            Dispatcher.Invoke(new Action(() =>
            {
                content = new InteractionControl
                          {
                              Interactivity = interactivity,
                          };
                content.Exited += () => mevent.Set();
                ContentHostingService.Show(content);
            }));
            mevent.WaitOne();
            return interactivity;
        }

        public void CloseInteraction(Interactivity interactivity)
        {
        }

        public void Commands(string title, IContentCommand[] commands, Action<IContentCommand> onCommand)
        {
            ContentHostingService.Commands(title, commands, onCommand);
        }

        /// <summary>
        /// Returns a setter the caller uses to report progress; no wait happens here.
        /// </summary>
        public Action<double> CancelWithProgress(string message, Action cancel)
        {
            var content = new CancelWithProgressControl
                          {
                              Cancel = cancel,
                              Title = message,
                          };
            ContentHostingService.Show(content);
            return d => content.Progress = d;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged(params string[] properties)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                foreach (var propertyName in properties)
                    handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private double _percents;
        public double Percents
        {
            get { return _percents; }
            set
            {
                _percents = value;
                RaisePropertyChanged("Percents");
            }
        }

        private void MouseWheelPreview(object sender, MouseWheelEventArgs e)
        {
            if (!Keyboard.IsKeyDown(Key.LeftCtrl))
                return;
            // Ctrl plus wheel changes the grid font by one point per notch in either direction; no
            // lower or upper bound is applied.
            Settings.Default.GridFontSize += (e.Delta < 0) ? -1 : 1;
        } 

        #region IProgressViewerEx members
        private double _percentsEx;
        public double PercentsEx
        {
            get { return _percentsEx; }
            set
            {
                _percentsEx = value;
                RaisePropertyChanged("PercentsEx");
            }
        }

        private string _titleEx;

        public string TitleEx
        {
            get { return _titleEx; }
            set
            {
                _titleEx = value;
                RaisePropertyChanged("TitleEx");
            }
        }
        #endregion
    }
}
