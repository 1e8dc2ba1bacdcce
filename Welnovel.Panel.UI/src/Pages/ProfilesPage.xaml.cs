/*
 * Provides a lazily created shared page that lists profiles and connects the one chosen in a
 * ListView. The connect command is enabled only when the list's selected profile has an instrument
 * and is not already the active profile. A double-click sends the same command resource, targeted
 * at the list. Reset clears the DataContext through PanelThreadHelper and drops the cached
 * instance, so the next Instance access builds a new page. When the list loads, it scrolls to the
 * first profile flagged IsSelected.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Panel.Profile;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.UI.Pages
{
	public partial class ProfilesPage: IPanelPage
	{
		#region Singleton

		/// <summary>
		/// Holds the cached page; it is null until Instance is first read and again after Reset.
		/// </summary>
		internal static ProfilesPage _instance = null;

		public static ProfilesPage Instance
		{
			get { return _instance ?? (_instance = new ProfilesPage()); }
		}

		#endregion

		private UserControl _externalControl;

		public ProfilesPage()
		{
			InitializeComponent();
		}

		#region IPanelPage

		public System.Windows.FrameworkElement ExternalControl
		{
			// Created on first access and then reused for the life of this page instance.
			get { return _externalControl ?? (_externalControl = new ProfilesPageExternalControl()); }
		}

		public String CurrentHelpKey { get { return ("Profile"); } }

		public void Reset()
		{
			// The DataContext is cleared through PanelThreadHelper.BeginInvoke, while the static
			// instance is dropped right away.
			PanelThreadHelper.BeginInvoke(() => { DataContext = null; });
			_instance = null;
		}
		#endregion

		private void CommandConnectCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			var profile = GetProfileFromElement(e.OriginalSource);
			// If the source is not a ListView or nothing is selected, CanExecute keeps its default
			// of false.
			if( profile == null )
				return;

			// For example, selecting the profile that is already active disables connect.
			e.CanExecute = (profile.Instrument != null) && (ProfileManager.Instance.ActiveProfile != profile);
		}

		private void CommandConnectExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var profile = GetProfileFromElement(e.OriginalSource);
			if( profile == null )
				return;

			ProfileManager.Instance.Connect(profile);
		}

		private Profile.Profile GetProfileFromElement(Object sender)
		{
			// Only a ListView source yields a profile; any other element gives null.
			var list = sender as ListView;
			if (list == null)
				return null;

			return list.SelectedItem as Profile.Profile;
		}

		private void ProfilesPreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			var command = FindResource("CommandConnect") as System.Windows.Input.RoutedUICommand;
			if (command == null)
				return;

			// The list is passed as both parameter and target, so the handlers find the selected
			// profile through it.
			command.Execute(sender, sender as System.Windows.IInputElement);
			e.Handled = true;
		}

		private void ProfilesLoaded(object sender, System.Windows.RoutedEventArgs e)
		{
			var list = sender as ListView;
			if( list == null )
				return;

			// Takes the first item whose IsSelected is set; if there is none, the list does not
			// scroll.
			var selectedProfile = list.Items.OfType<Welnovel.Panel.Profile.Profile>().FirstOrDefault(i => i.IsSelected);
			if (selectedProfile == null)
				return;
			
			list.ScrollIntoView(selectedProfile);
		}
	}
}
