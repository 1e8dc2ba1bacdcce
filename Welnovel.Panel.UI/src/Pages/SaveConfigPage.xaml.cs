/*
 * Provides a shared page that saves the active profile's configuration to its instrument. It
 * reuses ConfigPage's external control instead of creating its own. Reset clears the DataContext
 * through PanelThreadHelper and drops the cached instance. The save command does nothing when no
 * profile is active or its instrument lacks save support.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Profile;

namespace Welnovel.Panel.UI.Pages
{
	public partial class SaveConfigPage: IPanelPage
	{
		#region Singleton

		/// <summary>
		/// Holds the cached page; it is null until Instance is first read and again after Reset.
		/// </summary>
		private static SaveConfigPage _instance = null;

		public static SaveConfigPage Instance
		{
			get { return _instance ?? (_instance = new SaveConfigPage()); }
		}

		#endregion

		public SaveConfigPage()
		{
			InitializeComponent();
		}

		#region IPanelPage

		public FrameworkElement ExternalControl
		{
			// Returns whatever control the current ConfigPage instance exposes.
			get { return ConfigPage.Instance.ExternalControl; }
		}

		public String CurrentHelpKey { get { return ("SaveConfig"); } }

		public void Reset()
		{
			PanelThreadHelper.BeginInvoke(() => { DataContext = null; });
			_instance = null;
		}

		#endregion

		private void CommandSaveToChromatographExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (ProfileManager.Instance.ActiveProfile == null)
				return;

			// The `as` cast gives null both for a missing instrument and for one without
			// IInstrumentSaveConfigSupport, so either case skips the save.
			var providerSupport = ProfileManager.Instance.ActiveProfile.Instrument as IInstrumentSaveConfigSupport;
			if (providerSupport == null)
				return;

			providerSupport.SaveConfigToInstrument();
		}
	}
}
