/*
 * Lets the user manage the named column profiles of a DataGrid: list them, rename, add and delete
 * them, with the list and the selection reloaded from the grid after most changes.
 * ShowDialog(DataGrid) stores the grid and loads its profiles before the window opens, and every
 * later step reads that stored grid. Each command pairs an action with a can-execute check. Those
 * checks, together with the IsProfileNameValid flag (recomputed whenever ProfileName changes),
 * decide which buttons are enabled. Picking a profile copies its converted Id into ProfileName,
 * which the user then edits as the new or renamed name.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.Windows
{
	public partial class ProfileEditWindow : INotifyPropertyChanged
	{
		/// <summary>
		/// Snapshot of the grid's profiles from the last reload, and the list that CheckValid tests
		/// typed names against.
		/// </summary>
		private DataGridProfileCollection _collection;

		public ProfileEditWindow()
		{
			InitializeComponent();

			CreateCommands();
		}

		private DataGrid _dataGrid;

		/// <summary>
		/// Use this overload rather than the parameterless ShowDialog, because RefreshProfiles and
		/// every command dereference _dataGrid.
		/// </summary>
		public Nullable<bool> ShowDialog(DataGrid dataGrid)
		{
            this._dataGrid = dataGrid;
            RefreshProfiles();
			return base.ShowDialog();
		}

		/// <summary>
		/// The active profile is selected by matching its Id in the freshly loaded list. If none
		/// matches, SelectedProfile becomes null and ProfileName is cleared.
		/// </summary>
		private void RefreshProfiles()
		{
			DataGrid dataGrid = this._dataGrid;
			
			DataGridProfileCollection collection = DataGridProfilesFactory.GetCollection(dataGrid, true);
			
			string activeProfile = dataGrid.GetActiveProfile();
			
			Profiles = new ObservableCollectionEx<ColumnsHandlerProfile>(collection.List);
			_collection = collection;
			// Must follow the _collection assignment: setting SelectedProfile sets ProfileName,
			// which runs CheckValid against _collection.List.
			SelectedProfile = Profiles.FirstOrDefault(a => a.Id == activeProfile);
		}

		private ColumnsHandlerProfile _selectedProfile;
		public ColumnsHandlerProfile SelectedProfile
		{
			get { return _selectedProfile; }
			// Selecting null clears ProfileName, which makes the name invalid. The ProfileName
			// notification is raised before the SelectedProfile one.
			set
			{
				_selectedProfile = value;
				ProfileName = value == null ? null : Converters.PropfileIdToString.Convert(value.Id);
				OnPropertyChanged("SelectedProfile");
			}
		}

		private string _profileName;
		public string ProfileName
		{
			get { return _profileName; }
			set
			{
				_profileName = value;
				CheckValid();
				OnPropertyChanged("ProfileName");
			}
		}

		/// <summary>
		/// A name is valid only if it is non-blank, has no '#', is not the default profile name and
		/// equals no existing profile Id. For example, right after selecting a profile whose
		/// converted text equals its own Id, the name is invalid until it is edited.
		/// </summary>
		private void CheckValid()
		{
			IsProfileNameValid = !string.IsNullOrEmpty(_profileName)
			                     && !_profileName.Contains("#")
			                     && !string.IsNullOrWhiteSpace(_profileName)
			                     && _profileName != DataGridProfiles.DefaultProfileName
			                     && _collection.List.All(a => a.Id != _profileName);
		}

		private bool _isProfileNameValid;
		public bool IsProfileNameValid
		{
			get { return _isProfileNameValid; }
			set { _isProfileNameValid = value;
			OnPropertyChanged("IsProfileNameValid"); }
		}

		private ObservableCollection<ColumnsHandlerProfile> _profiles;
		public ObservableCollection<ColumnsHandlerProfile> Profiles
		{
			get { return _profiles; }
			set { _profiles = value; OnPropertyChanged("Profiles"); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Closes without setting DialogResult, so ShowDialog returns false; changes were already
		/// applied by the commands.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		#region Work wth profiles

		/// <summary>
		/// Built once in the constructor; each command's label comes from the resource strings.
		/// </summary>
		private void CreateCommands()
		{
			this.RenameProfile = Analytic31Command.CreateCommand(
				a => RenameProfileExecute(),
				a => RenameProfileCanExecute(),
				Properties.Resources.ProfileEditWindow_CreateCommands_Переименовать).SetupView();

			this.AddProfile = Analytic31Command.CreateCommand(
				a => AddProfileExecute(),
				a => AddProfileCanExecute(),
				Properties.Resources.ProfileEditWindow_CreateCommands_Добавить).SetupView();

			this.RemoveProfile = Analytic31Command.CreateCommand(
				a => RemoveProfileExecute(),
				a => RemoveProfileCanExecute(),
				Properties.Resources.ProfileEditWindow_CreateCommands_Удалить_профиль).SetupView();

			this.RemoveAllProfiles = Analytic31Command.CreateCommand(
				a => RemoveAllProfilesExecute(),
				a => RemoveAllProfilesCanExecute(),
				Properties.Resources.ProfileEditWindow_CreateCommands_Удалить_все_профили).SetupView();
		}

		#region Rename

		public IAnalytic31Command RenameProfile { get; private set; }

		private void RenameProfileExecute()
		{
			DataGridProfilesFactory.RenameProfile(this._dataGrid, this.ProfileName, SelectedProfile.Id);

            // Re-evaluates validity of the still-typed name after the rename.
            CheckValid();
        }

		private bool RenameProfileCanExecute()
		{
			// The default profile can never be renamed, whatever name is typed.
			return SelectedProfile != null
			       && IsProfileNameValid
			       && SelectedProfile.Id != "#DefaultProfile";  // Invariant
		}

		#endregion

		#region Add

		public IAnalytic31Command AddProfile { get; private set; }

		private void AddProfileExecute()
		{
			// The new profile is made active, so the following RefreshProfiles selects it, and
			// ProfileName is reset to its converted Id.
			DataGridProfilesFactory.CreateProfile(this._dataGrid, this.ProfileName);
			_dataGrid.SetActiveProfile(this.ProfileName);

			RefreshProfiles();

            CheckValid();
        }

		private bool AddProfileCanExecute()
		{
			// Adding also requires at least one loaded profile.
			return IsProfileNameValid && Profiles.Any();
		}

		#endregion

		public IAnalytic31Command RemoveProfile { get; private set; }

		/// <summary>
		/// Deletes by SelectedProfile.Id rather than by the typed ProfileName.
		/// </summary>
		private void RemoveProfileExecute()
		{
			DataGridProfilesFactory.DeleteProfile(this._dataGrid, SelectedProfile.Id);
			RefreshProfiles();

            CheckValid();
        }

		private bool RemoveProfileCanExecute()
		{
			// The default profile is protected from single deletion.
			return SelectedProfile != null
			       && SelectedProfile.Id != "#DefaultProfile";
		}

		public IAnalytic31Command RemoveAllProfiles { get; private set; }

		private void RemoveAllProfilesExecute()
		{
			DataGridProfilesFactory.DeleteAllProfiles(_dataGrid);
			RefreshProfiles();

            CheckValid();
        }

		private bool RemoveAllProfilesCanExecute()
		{
			// Enabled only while at least one profile other than the default one exists.
			return Profiles.Any(a => a.Id != "#DefaultProfile");
		}

		#endregion
	}
}
