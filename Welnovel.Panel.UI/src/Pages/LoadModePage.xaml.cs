/*
 * Lets the user load a mode from a file stored on the active profile's instrument, load it from an
 * analytic method file, or delete a stored mode from the instrument. Each routed command pairs a
 * CanExecute check with an Executed handler. The checks cover the active profile, the scheduler's
 * busy state, the instrument's saved-mode support, and whether the name or method file exists.
 * Each successful load returns to the mode page through GlobalCommands.NavigateToMode. Depending
 * on the source, loading clears or sets LastMethodHelper.Instance.LastMethod. Loading from a
 * method file also marks ModePage.Instance as edited. The page is a lazily created singleton, and
 * Reset discards it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Profile;
using Welnovel.Panel.UI.Controls;
using Welnovel.Panel.UI.Helpers;
using System.IO;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.UI.Pages
{
	public partial class LoadModePage : IPanelPage
	{
		#region D tors
		public LoadModePage() 
		{
			InitializeComponent();
		}

		#endregion


		private static LoadModePage _instance;
		private UserControl _externalControl;

		public static LoadModePage Instance
		{
			get { return _instance ?? (_instance = new LoadModePage()); }
		}

		public FrameworkElement ExternalControl
		{
			// Only Cancel is shown, since the Ok button is collapsed; Cancel goes back to the mode
			// page without loading anything.
			get { return _externalControl ?? (_externalControl = new OkCancelExternalControl { Cancel = Cancel , OkVisibility = Visibility.Collapsed}); }
		}

		public string CurrentHelpKey
		{
			get { return "LoadMode"; }
		}

		public void Reset()
		{
			// DataContext is cleared through a queued BeginInvoke, but the static reference is
			// dropped at once, so the next Instance call builds a fresh page.
			PanelThreadHelper.BeginInvoke(() => DataContext = null);
			_instance = null;
		}

		private void Cancel()
		{
			GlobalCommands.NavigateToMode.Execute(this);
		}

		private void CommandModeLoadFromChromatographCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
			// Loading needs an item actually picked from the combo box, not just typed text, and
			// that item must be one of the instrument's StoredFiles.
			if (this.CbxModeChrom.SelectedItem == null)
				return;
			if (ProfileManager.Instance.ActiveProfile == null) 
				return;

			var storageMode = ProfileManager.Instance.ActiveProfile.Instrument as IInstrumentSaveModeSupport;
			if (storageMode == null)
				return;
            e.CanExecute = ProfileManager.Instance.ActiveProfile != null && !ProfileManager.Instance.ActiveProfile.SchedulerManager.Scheduler.IsBusy 
                && storageMode.StoredFiles.Any(sf => string.Equals(sf, (string)this.CbxModeChrom.SelectedItem));
		}

		private void CommandModeLoadFromChromatographExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// LastMethod is cleared before any check, so even a call that returns early leaves it
			// null.
			LastMethodHelper.Instance.LastMethod = null;
			if (string.IsNullOrEmpty(this.CbxModeChrom.Text))
				return;
			if (ProfileManager.Instance.ActiveProfile == null)
				return;

			var storageMode = ProfileManager.Instance.ActiveProfile.Instrument as IInstrumentSaveModeSupport;
			if (storageMode == null)
				return;

			// Navigation follows only a load that did not return early.
			storageMode.LoadModeFromInstrument(this.CbxModeChrom.Text);
			GlobalCommands.NavigateToMode.Execute(this);
		}

		private void CommandModeLoadFromAnalyticCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ProfileManager.Instance.ActiveProfile != null && !ProfileManager.Instance.ActiveProfile.SchedulerManager.Scheduler.IsBusy && IsVisible 
                && File.Exists(this.ModeMethodSelector.MethodPath);
		}
		private void CommandModeLoadFromAnalyticExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				var profile = ProfileManager.Instance.ActiveProfile;
				if (profile == null)
				{
					return;
				}
				MethodLoader.LoadMethod(ModeMethodSelector.MethodPath,false);
				// The method name is remembered only when the selected project matches the first
				// session's analytic project; otherwise LastMethod becomes null.
				LastMethodHelper.Instance.LastMethod = profile.Sessions.Items[0].AnalyticProjectName == this.ModeMethodSelector.Project
					? this.ModeMethodSelector.Method
					: null;
				GlobalCommands.NavigateToMode.Execute(this);
				// The flag is set after navigation, so the mode page treats the freshly loaded
				// method as edited.
				ModePage.Instance._isEdited = true;
			}
			catch (Exception ex)
			{
				// A failed load is logged under a fixed tag and not rethrown; if LoadMethod
				// throws, navigation and the edited flag are skipped.
				EventsLogger.Error(this, ex, "{0D0A7689-49AC-40CF-B320-4E86A7E0DB05}");
			}
		}
		private void CommandExpertLoadFromAnalyticCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ProfileManager.Instance.ActiveProfile != null && !ProfileManager.Instance.ActiveProfile.SchedulerManager.Scheduler.IsBusy && IsVisible 
                && File.Exists(this.ExpertMethodSelector.MethodPath);
		}
		private void CommandExpertLoadFromAnalyticExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				//временно, чтобы при перезагрузке мета в любом случае методы загружались даже если они не были изменены
				LastMethodHelper.Instance.LastMethod = null;

				var methodPath = ExpertMethodSelector.MethodPath;
				// The file may disappear after CanExecute ran; in that case nothing is loaded and
				// the page stays.
				if (!File.Exists(methodPath))
				{
					return;
				}
				MethodLoader.LoadMethod(methodPath, false);
				GlobalCommands.NavigateToMode.Execute(this);
				ModePage.Instance._isEdited = true;
			}
			catch (Exception ex)
			{
				EventsLogger.Error(this, ex, "{17647596-6892-40BD-B394-75130D140676}");
			}
		}

		/// <summary>
		///     Команда срабатывается при нажатии на кнопку удаления метода из пользовательского набора метода. Удаление метода
		///     происходит в активном профиле.
		/// </summary>
		private void CommandModeDeleteFromChromatographCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Deletion is enabled only when the typed combo box text exactly matches a name in the
			// instrument's StoredFiles.
			e.CanExecute = false;
			if (string.IsNullOrEmpty(this.CbxModeChrom.Text))
				return;
			if (ProfileManager.Instance.ActiveProfile == null)
				return;
			var storageMode = ProfileManager.Instance.ActiveProfile.Instrument as IInstrumentSaveModeSupport;
			if (storageMode == null)
				return;
			e.CanExecute = storageMode.StoredFiles.Any(sf => string.Equals(sf, this.CbxModeChrom.Text));
		}
		

		private void CommandModeDeleteFromChromatographExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(this.CbxModeChrom.Text))
				return;
			if (ProfileManager.Instance.ActiveProfile == null)
				return;
			var storageMode = ProfileManager.Instance.ActiveProfile.Instrument as IInstrumentSaveModeSupport;
			if (storageMode == null)
				return;
			// The page stays in place after deletion; no navigation follows.
			storageMode.DeleteModeFromInstrument(this.CbxModeChrom.Text);
		}

		private void PageLoaded(object sender, RoutedEventArgs e)
		{
		}
	}
}
