/*
 * A single tabbed page for editing and applying the instrument method. A control hosted on another
 * page drives which tabs show: choosing a device category filters the mode and post-run grids to
 * that category, while the Msd, Signals and Programming choices show their own tabs. Focus on the
 * editors marks the page as edited when the instrument is connected and idle. Hiding the page with
 * edits that were not applied asks the user to run the method or resend data. Graph settings are
 * loaded from the profile's instrument settings when the data context changes, and saved back on
 * that change and whenever the page is hidden.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Profile;
using Welnovel.Panel.Session.Helpers;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Controls;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;
using Welnovel.Panel.UI.Helpers;
using Welnovel.Panel.UI.Properties;
using Welnovel.Panel.TaskManager;

namespace Welnovel.Panel.UI.Pages
{
	public partial class ModePage : UserControl, IPanelPage
	{
		/// <summary>
		/// Backs Instance; Reset clears it so the next access builds a new page.
		/// </summary>
		internal static ModePage _instance;
		private UserControl _externalControl;
		/// <summary>
		/// Stays Unknown until a device filter element is chosen, and is only consulted when
		/// SeparatedMode is on.
		/// </summary>
		private DeviceCategory _categoryFilter = DeviceCategory.Unknown;
		public static readonly DependencyProperty GraphSettingsProperty =
			DependencyProperty.Register("GraphSettings", typeof (GraphSettings), typeof (ModePage),
				new FrameworkPropertyMetadata(null));

		private const string GraphSettingsKey = "GraphSettings";
		/// <summary>
		/// Set by MakeIsEdited, cleared by RunMethod and ResendData, and checked when the page
		/// becomes hidden.
		/// </summary>
		internal bool _isEdited;

		public ModePage()
		{
			InitializeComponent();
		}
		
		public GraphSettings GraphSettings
		{
			get { return (GraphSettings) GetValue(GraphSettingsProperty); }
			set { SetValue(GraphSettingsProperty, value); }
		}

		public static ModePage Instance
		{
			get { return _instance ?? (_instance = new ModePage()); }
		}

		private bool Filter(Param param)
		{
			// With SeparatedMode off every param passes; otherwise only params whose device
			// matches the chosen category pass.
			return !Properties.Settings.Default.SeparatedMode || param.Info.Device.Category == _categoryFilter;
		}

		/// <summary>
		/// Gets control for placing from other page.
		/// </summary>
		public FrameworkElement ExternalControl
		{
			get
			{
				// The control is built once and reused for every later access.
				if (_externalControl != null)
					return _externalControl;

				var pageExCtrl = new ModePageExternalControl
				                 	{
				                 		ActivateSignalsTab = ActivateSignalsTab,
				                 		ApplyCommand = CommandApply
				                 	};

				// Removing before adding keeps FilterAction subscribed exactly once.
				pageExCtrl.FilterAction -= FilterAction;
				pageExCtrl.FilterAction += FilterAction;
				_externalControl = pageExCtrl;

				return _externalControl;
			}
		}

		/// <summary>
		/// Ключ для текущей вкладки.
		/// </summary>
		public string CurrentHelpKey
		{
			get 
			{
				var item = Tc.SelectedItem as TabItem;
				// A selected tab tagged "Signals" gives "Mode_Signals"; with no tab selected the
				// key is null.
				return item != null ? string.Format("Mode_{0}", item.Tag) : null;
			}
		}

		private void FilterAction(DeviceElement deviceElement)
		{
			// Without separated mode, filter choices leave the tabs as they are.
			if (!Properties.Settings.Default.SeparatedMode)
				return;

			var deviceFilterElement = deviceElement as DeviceFilterElement;
			if (deviceFilterElement != null)
			{
				MakeAllTabsInvisible();

				Tc.SelectedItem = TiMode;

				TiMode.Header = string.Format(Properties.Resources.ModePage_ModeTab, deviceFilterElement.Name);
				TiPostRun.Header = string.Format(Properties.Resources.ModePage_PostRunTab, deviceFilterElement.Name);
				_categoryFilter = deviceFilterElement.Category;
				// Refresh re-runs the grid filters against the new _categoryFilter, so it must
				// come after the field is set.
				GrdMode.GrdParams.Refresh();
				GrdPostRun.Refresh();

				TiMode.Visibility = Visibility.Visible;
				// IsAnyParam is read after the refresh, so the post-run tab appears only if the
				// chosen category has any post-run params.
				TiPostRun.Visibility= GrdPostRun.IsAnyParam ? Visibility.Visible : Visibility.Collapsed;
			}
			else
			{
				// Any other id leaves tabs and selection unchanged.
				switch (deviceElement.Id)
				{
					case "Msd":
					{
						MakeAllTabsInvisible();
						ActivateTabItem(TiMsd);
						return;
					}
					case "Signals":
					{
						MakeAllTabsInvisible();
						ActivateTabItem(TiSignal1);

						// One signals tab is shown per session, up to eight. Each ActivateTabItem
						// call selects its tab, so the last one wins: with 3 sessions, tabs 1 to 3
						// show and tab 3 is selected. Tab 1 shows even with no sessions.
						int count = ProfileManager.Instance.ActiveProfile.Sessions.Items.Count;
						if (count > 1) ActivateTabItem(TiSignals2);
						if (count > 2) ActivateTabItem(TiSignals3);
						if (count > 3) ActivateTabItem(TiSignals4);
						if (count > 4) ActivateTabItem(TiSignals5);
						if (count > 5) ActivateTabItem(TiSignals6);
						if (count > 6) ActivateTabItem(TiSignals7);
						if (count > 7) ActivateTabItem(TiSignals8);
						break;
					}
					case "Programming":
					{
						MakeAllTabsInvisible();
						ActivateTabItem(TiProgramming);
						break;
					}
				}
			}
		}

		private void MakeAllTabsInvisible()
		{
			foreach (var tab in Tc.Items.OfType<TabItem>())
			{				
				tab.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Shows every given tab and selects the first one passed.
		/// </summary>
		private void ActivateTabItem(params TabItem[] items)
		{
			foreach (TabItem item in items)
			{
				item.Visibility = Visibility.Visible;
			}

			Tc.SelectedItem = items[0];
		}

		/// <summary>
		/// Sets active signals tab.
		/// </summary>
		private void ActivateSignalsTab()
		{
			// Given to the external control, and used as the decline choice when no signals are
			// set.
			this.TiSignal1.IsSelected = true;
		}

		/// <summary>
		/// Сброс страницы.
		/// </summary>
		public void Reset()
		{
			PanelThreadHelper.BeginInvoke(()=>DataContext = null); // required to preserve selectedItems of DataGrids
			// The next Instance access then creates a fresh page instead of reusing this one.
			_instance = null;
		}

		private bool SignalsFilter(object obj)
		{
			var ch = obj as ChromatographChannel;
			// Only channels that exist and are initialized are listed.
			return ch != null && ch.IsInitialized;
		}

		#region Event Handlings

		private void PageLoaded(object sender, RoutedEventArgs e)
		{
		}

		private void ProgParamsFilter(object sender, FilterEventArgs e)
		{
			var prm = e.Item as Param;
			// Accepts only Programming-category params carrying ProgInfo, and excludes device id
			// "C".
			e.Accepted = prm != null && prm.Info is ProgInfo && prm.Info.Device.Category == DeviceCategory.Programming && prm.Id.DeviceId != "C";
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var oldPropertyValue = e.OldValue as ChromatographState<Profile.Profile>;
			if (oldPropertyValue != null)
			{
				// Graph settings are written to the outgoing profile before the new ones are
				// loaded, so switching profiles keeps each profile's choices.
				if (GraphSettings != null)
				{
					oldPropertyValue.Owner.InstrumentSettings[GraphSettingsKey] = GraphSettings.Serialize();
				}
			}

			var newPropertyValue = e.NewValue as ChromatographState<Profile.Profile>;
			if (newPropertyValue == null)
				return;

			// Deserialize returns an empty set for empty or unreadable text, so GraphSettings is
			// non-null whenever the new context is a ChromatographState.
			GraphSettings = GraphSettings.Deserialize(newPropertyValue.Owner.InstrumentSettings[GraphSettingsKey]);
		}

		#region CommandApply

		private SimpleCommand _commandApply;
		private SimpleCommand CommandApply
		{
			get
			{
				return _commandApply ?? (_commandApply =
					new SimpleCommand(Properties.Resources.ModePageEx_Apply,
					CommandApplyExecuted,
					CommandApplyCanExecute));
			}
		}

		private bool CommandApplyCanExecute(ICommand arg1, object arg2)
		{
			var profile = ProfileManager.Instance.ActiveProfile;
			// Apply is allowed only when no instrument stage is Busy and the scheduler and all
			// task managers are idle; with no profile or instrument it is disabled.
			if (profile != null && profile.Instrument != null)
				return profile.Instrument.Stage.All(s => s != InstrumentStage.Busy) 	     
				       &&  !profile.SchedulerManager.Scheduler.IsBusy
				       &&
				       profile.TaskManagers.All(tm => !tm.IsBusy);
			return false;
		}

		private void CommandApplyExecuted(ICommand arg1, object arg2)
		{
			// The last method is cleared before any check, so it is reset even when nothing is
			// run.
			LastMethodHelper.Instance.LastMethod = null;

			if (ProfileManager.Instance.ActiveProfile == null
				|| ProfileManager.Instance.ActiveProfile.Instrument == null)
				return;

			var msdSupport = ProfileManager.Instance.ActiveProfile.Instrument as IMsdSupport;
			if (msdSupport != null && msdSupport.MsdProcessor != null)
			{
				var smallDescrMessage = msdSupport.MsdProcessor.IsMethodCorrect;

				// A non-empty message means the MSD method has a problem. Confirming runs the
				// method anyway; otherwise nothing happens.
				if (!string.IsNullOrEmpty(smallDescrMessage))
				{
					ContentHostingService.Confirm(Properties.Resources.ModePageExternalControl_WrongMsdMethod + "\r\n" + smallDescrMessage,
						 ProcessRunMethod);

					return;
				}
			}

			ProcessRunMethod();
		}

		private void ProcessRunMethod()
		{
			var profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null)
				return;
			var msdSupport = profile.Instrument as IMsdSupport;
			// Runs at once if any session has channel settings or an MSD is present. Otherwise the
			// user is asked, and declining opens the first signals tab.
			if (profile.Sessions.Items.Any(s => !string.IsNullOrEmpty(s.ChannelsSettings)) || (msdSupport != null && msdSupport.IsMsdPresent))
			{
				RunMethodAndNavigateToState();
			}
			else
			{
				ContentHostingService.Confirm
						(Properties.Resources.ModePageExternalControl_SignalsNotSet, RunMethodAndNavigateToState, ActivateSignalsTab);
			}
		}

		private void RunMethod()
		{
			// The method runs with argument 0 on a worker thread, and the edited flag is cleared
			// immediately rather than when the run ends.
			PanelThreadHelper.QueueUserWorkItem(() => ProfileManager.Instance.ActiveProfile.Instrument.RunMethod(0));
			this._isEdited = false;
		}

		private void RunMethodAndNavigateToState()
		{
			RunMethod();
			GlobalCommands.NavigateToState.Execute(this);
		}

		private void ResendData()
		{
			PanelThreadHelper.QueueUserWorkItem(() =>
				{
					ProfileManager.Instance.ActiveProfile.Instrument.ResendData();
					var msdSupport = ProfileManager.Instance.ActiveProfile.Instrument as IMsdSupport;
					if (msdSupport != null && msdSupport.IsMsdPresent)
					{
						// Restores the MSD mode captured when the page was shown.
						msdSupport.MsdProcessor.Mode = _storedMsdMode;
					}
				});
			_isEdited = false;
		}

		#endregion

		private string _storedMsdMode;

		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Becoming visible records the current MSD mode, so ResendData can put it back later.
			if ((bool) e.NewValue)
			{
				var profile = ProfileManager.Instance.ActiveProfile;
				var msdSupport = profile != null ? profile.Instrument as IMsdSupport : null;
				if (msdSupport != null && msdSupport.IsMsdPresent)
				{
					_storedMsdMode = msdSupport.MsdProcessor.Mode;
				}
			}
			else
			{
				var activeProfile = ProfileManager.Instance.ActiveProfile;

				// The prompt appears only for edits made here, with a profile active, outside
				// analysis and when not moving to SaveModePage. It also needs every task manager
				// and the scheduler to be idle. Accepting runs the method; the other choice
				// resends data and restores the stored MSD mode.
				if (_isEdited && activeProfile != null && !Equals(GlobalCommands.GetActivePage(), SaveModePage.Instance) && !IsAnalysisFlagProvider.Istance.IsAnalysis)
				{
					if (activeProfile.TaskManagers.All(tm => !tm.IsBusy) && !activeProfile.SchedulerManager.IsBusy)
					{
						ContentHostingService.Confirm(Properties.Resources.ModePage_MethodNotApplied, 
							RunMethod, ResendData);
					}
				}

				var ctx = DataContext as ChromatographState<Profile.Profile>;
				if (ctx == null || GraphSettings == null)
					return;

				// Graph settings are saved on every hide, edited or not.
				ctx.Owner.InstrumentSettings[GraphSettingsKey] = GraphSettings.Serialize();
			}
		}

		private bool ChannelsFilter(Param param)
		{
			return param.Id.DeviceId == "H";
		}

		private void GrdModeGotFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			MakeIsEdited();
		}

		private void MsdModeGotFocus(object sender, RoutedEventArgs e)
		{
			MakeIsEdited();
		}

		private void MakeIsEdited()
		{
			// Edits count only while a profile and instrument exist and the instrument is
			// connected, with no stage Busy and no periphery sequence started, so focus during a
			// run does not flag the page.
			var profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null)
				return;

			var instrument = profile.Instrument;
			if (instrument == null)
				return;

			if (!instrument.IsConnected)
				return;

			if (instrument.Stage.Any(s => s == InstrumentStage.Busy))
				return;

			var peripherySupport = instrument as IPeripherySupport;
			if (peripherySupport != null && peripherySupport.IsSequenceStarted)
				return;

			_isEdited = true;
		}

		private void MsdModeVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// true.Equals copes with the boxed bool in NewValue. While the MSD presenter is
			// visible it follows global flag changes, and removing first keeps a single
			// subscription.
			if (true.Equals(e.NewValue))
			{
				GlobalFlagsManager.Instance.PropertyChanged -= MethodEditingChanged;
				GlobalFlagsManager.Instance.PropertyChanged += MethodEditingChanged;
				ShowMsdMode(sender as ContentPresenter);
			}
			else
			{
				GlobalFlagsManager.Instance.PropertyChanged -= MethodEditingChanged;
			}
		}

		private void ShowMsdMode(ContentPresenter sender)
		{
			// Both the MSD host and the given presenter must be visible, or the binding is left as
			// it was.
			if (!MsdContent.IsVisible)
				return;

			var presenter = sender;
			if (presenter == null)
				return;

			if (!presenter.IsVisible)
				return;

			var profile = ProfileManager.Instance.ActiveProfile;
			if (profile == null)
				return;

			var isBusy = profile.Instrument.Stage.Any(s => s == InstrumentStage.Busy) || profile.SchedulerManager.IsBusy;
			// A busy instrument or scheduler gets the view-only MSD control unless method editing
			// during analysis is enabled; otherwise the editable one is used.
			var path = isBusy && !GlobalFlagsManager.Instance.MethodEditingInAnalysisEnabled
				? "MsdProcessor.MsdModeControlView"
				: "MsdProcessor.MsdModeControl";

			var binding = new Binding(path) {UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged};
			// The path resolves against the presenter's DataContext, and rebinding replaces the
			// control shown.
			presenter.SetBinding(ContentPresenter.ContentProperty, binding);
		}

		private void MethodEditingChanged(object sender, PropertyChangedEventArgs e)
		{
			// The update is queued through PanelThreadHelper.BeginInvoke. It re-evaluates
			// MsdContent only when one of the two flags that affect the choice changes.
			PanelThreadHelper.BeginInvoke(() =>
				{
					if (e.PropertyName == "MethodEditingInAnalysisEnabled" || e.PropertyName == "IsAnalysis")
					{
						ShowMsdMode(MsdContent);
					}
				});
		}

		#endregion
	}
}
