/*
 * Hosts the settings pages and keeps track of which page is shown through settingsMain.SelectedId.
 * That same id drives the help shown by F1 or the help button, and it is saved in UniversalStorage
 * so the page is restored later. Closing through the button group sets DialogResult to true only
 * for Ok.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls;

namespace Welnovel.Analytic31.UserControls.Windows
{
	/// <summary>
	/// SettingsWindow.xaml
	/// </summary>
	public partial class SettingsWindow : IRegisterable, INotifyPropertyChanged
	{
		private SettingsModelView _settings;

		public SettingsWindow()
		{
			InitializeComponent();

			// Preview handling catches F1 before child controls can consume the key.
			PreviewKeyDown += SettingsWindow_PreviewKeyDown;
		}

		private void SettingsWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.F1)
			{
				RunHelp();
			}
		}

		private void RunHelp()
		{
			External.RunHelp(SelectedId);
		}

		/// <summary>
		/// Raises PropertyChanged so bindings pick up a replaced view model.
		/// </summary>
		public SettingsModelView Settings
		{
			get { return _settings; }
			set
			{
				_settings = value;
				OnPropertyChanged("Settings");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
		protected void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Passes straight through to settingsMain, so it holds no state of its own.
		/// </summary>
		public string SelectedId
		{
			get { return settingsMain.SelectedId; }
			set { settingsMain.SelectedId = value; }
		}

		#region Implementation of IRegisterable

		/// <summary>
		/// Saves and restores the selected page under the key id + "SelectedId". The setter casts
		/// the stored object back to string.
		/// </summary>
		public void Register(UniversalStorage storage, string id)
		{
			storage.Register(
				id + "SelectedId",
				() => settingsMain.SelectedId,
				a => settingsMain.SelectedId = (string)a);
		}

		#endregion

		private void OnClick(Buttons button)
		{
			this.DialogResult = button == Buttons.Ok;
			Close();
		}

		private void ButtonHelpClick(object sender, System.Windows.RoutedEventArgs e)
		{
			RunHelp();
		}
	}
}
