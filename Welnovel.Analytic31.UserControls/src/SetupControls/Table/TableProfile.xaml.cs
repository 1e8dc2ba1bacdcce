/*
 * Lets the user list, add, rename and delete the saved column profiles of a DataGrid through
 * DataGridProfilesFactory. The host assigns DataGrid; on the first Loaded, RefreshProfiles reads
 * the profile collection and selects the grid's active profile. Selecting a profile copies its
 * name into ProfileName, and every ProfileName change reruns CheckValid, whose result gates the
 * rename and add commands. Each command calls the factory, then refreshes or revalidates and
 * raises Changed so the host can react to the new profile state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.SetupControls.Table
{
    /// <summary>
    /// Логика взаимодействия для TableProfile.xaml
    /// </summary>
    public partial class TableProfile : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Collection last read by RefreshProfiles; CheckValid reads its List to reject existing
        /// Ids, so it stays null until the first refresh and ProfileName must not change before
        /// then.
        /// </summary>
        DataGridProfileCollection _collection;
        DataGrid _dataGrid;
        ColumnsHandlerProfile _selectedProfile;

        string _profileName;
        bool _isProfileNameValid;

        ObservableCollection<ColumnsHandlerProfile> _profiles;

		public TableProfile()
        {
            InitializeComponent();
            CreateCommands();

            Loaded += TableProfile_Loaded;
        }

        /// <summary>
        /// Loaded can fire more than once in WPF; the null check loads the list only the first
        /// time, and later loads keep the current list and selection.
        /// </summary>
        void TableProfile_Loaded(object sender, RoutedEventArgs e)
        {
            if (Profiles == null)
                RefreshProfiles();
        }

        /// <summary>
        /// Builds a fresh Profiles collection on each call instead of editing the old one, so
        /// bindings see one PropertyChanged for the whole list.
        /// </summary>
        public void RefreshProfiles()
        {
            var grid = _dataGrid;

            // The grid must be set before the control loads, or this throws.
            DataGridProfileCollection col = DataGridProfilesFactory.GetCollection(grid, true);
            var activeProfile = grid.GetActiveProfile();

            Profiles = new ObservableCollectionEx<ColumnsHandlerProfile>(col.List);

            // Assigned before SelectedProfile because that setter sets ProfileName, whose
            // CheckValid reads _collection.List.
            _collection = col;
            // Selects the grid's active profile; if none matches, the selection and the name
            // become null.
            SelectedProfile = Profiles.FirstOrDefault(a => a.Id == activeProfile);
        }

        #region DataGrid
        /// <summary>
        /// The setter only stores the grid and reloads nothing, so a grid swapped in after the
        /// first load shows the old profiles until RefreshProfiles is called.
        /// </summary>
        public DataGrid DataGrid
        {
            get
            {
                return _dataGrid;
            }
            set
            {
                _dataGrid = value;
            }
        }
        #endregion

        #region SelectedProfile
        public ColumnsHandlerProfile SelectedProfile
        {
            get
            {
                return _selectedProfile;
            }
            set
            {
                _selectedProfile = value;
                // Selecting a profile copies its display name into the edit box, which also
                // rechecks validity.
                ProfileName = value == null ? null : Converters.PropfileIdToString.Convert(value.Id);
                OnPropertyChanged("SelectedProfile");
            }
        }
        #endregion

        #region ProfileName
        public string ProfileName
        {
            get
            {
                return _profileName;
            }
            set
            {
                _profileName = value;
                CheckValid();
                OnPropertyChanged("ProfileName");
            }
        }

        /// <summary>
        /// Example with Ids "#DefaultProfile" and "Main": "Main" is false because it exists,
        /// "Main#2" is false because of the '#', a blank "  " is false, and "Wide" is true.
        /// </summary>
        void CheckValid()
        {
            // A name is valid only if it is non-blank, has no '#', is not the default name and
            // matches no existing Id, so an unchanged selected name is always invalid.
            IsProfileNameValid = !string.IsNullOrEmpty(_profileName) &&
                                !_profileName.Contains("#") &&
                                !string.IsNullOrWhiteSpace(_profileName) &&
                                _profileName != DataGridProfiles.DefaultProfileName &&
                                _collection.List.All(a => a.Id != _profileName);
        }

        public bool IsProfileNameValid
        {
            get
            {
                return _isProfileNameValid;
            }
            set
            {
                _isProfileNameValid = value;
                OnPropertyChanged("IsProfileNameValid");
            }
        }
        #endregion

        #region Profiles
        public ObservableCollection<ColumnsHandlerProfile> Profiles
        {
            get
            {
                return _profiles;
            }
            set
            {
                _profiles = value;
                OnPropertyChanged("Profiles");
            }
        }
        #endregion

        //
        // Events
        //
        #region Changed
        public event Action Changed;

		/// <summary>
		/// Copying the delegate to a local keeps a handler removed between the null check and the
		/// call from causing a null invocation.
		/// </summary>
		private void OnChanged()
		{
			var t = Changed;
			if (t != null)
				t();
		}
        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        //
        // Commands
        //
        #region CreateCommands
        void CreateCommands()
        {
            // Each command pairs an execute delegate with a can-execute delegate and a localized
            // label; they are built in the constructor, before any Loaded, so bindings find them
            // from the start.
            RenameProfile = Analytic31Command.CreateCommand(
                a =>
                    {
                        RenameProfileExecute();
                    },
                a =>
                    {
                        return RenameProfileCanExecute();
                    },
                Welnovel.Analytic31.UserControls.Properties.Resources.TableProfile_Переименовать).SetupView(false, true);

            AddProfile = Analytic31Command.CreateCommand(
                a =>
                    {
                        AddProfileExecute();
                    },
                a =>
                    {
                        return AddProfileCanExecute();
                    },
                Welnovel.Analytic31.UserControls.Properties.Resources.TableProfile_Добавить).SetupView(false, true);

            RemoveProfile = Analytic31Command.CreateCommand(
                a =>
                    {
                        RemoveProfileExecute();
                    },
                a =>
                    {
                        return RemoveProfileCanExecute();
                    },
                Welnovel.Analytic31.UserControls.Properties.Resources.TableProfile_Удалить).SetupView(false, true);

            RemoveAllProfiles = Analytic31Command.CreateCommand(
                a =>
                    {
                        RemoveAllProfilesExecute();
                    },
                a =>
                    {
                        return RemoveAllProfilesCanExecute();
                    },
                Welnovel.Analytic31.UserControls.Properties.Resources.TableProfile_Удалить_все_профили).SetupView(false, true);
        }
        #endregion

        #region RenameProfile
        public IAnalytic31Command RenameProfile
        {
            get;
            private set;
        }

        void RenameProfileExecute()
        {
            // Renames the selected profile's Id to the typed name; CheckValid follows because the
            // new name now exists.
            DataGridProfilesFactory.RenameProfile(_dataGrid, ProfileName, SelectedProfile.Id);
            CheckValid();
            OnChanged();
        }

		bool RenameProfileCanExecute()
		{
			// The default profile cannot be renamed.
			return SelectedProfile != null && IsProfileNameValid && SelectedProfile.Id != "#DefaultProfile";
		}
        #endregion

        #region AddProfile
        public IAnalytic31Command AddProfile
        {
            get;
            private set;
        }

        void AddProfileExecute()
        {
            DataGridProfilesFactory.CreateProfile(_dataGrid, ProfileName);
            // The new profile becomes active before the refresh, so the refresh selects it.
            _dataGrid.SetActiveProfile(ProfileName);
            RefreshProfiles();
            // After the refresh the typed name is now an existing Id, so validity turns false and
            // Add stays disabled until a different name is typed.
            CheckValid();
            OnChanged();
        }

		bool AddProfileCanExecute()
		{
			// Profiles.Any() also blocks adding until the list has been loaded at least once.
			return IsProfileNameValid && Profiles.Any();
		}
        #endregion

        #region RemoveProfile
        public IAnalytic31Command RemoveProfile
        {
            get;
            private set;
        }

        void RemoveProfileExecute()
        {
            // Deletes by SelectedProfile.Id, not by ProfileName, the display text of the
            // selection.
            DataGridProfilesFactory.DeleteProfile(_dataGrid, SelectedProfile.Id);
            // The refresh selects whatever profile the grid reports as active after the delete; if
            // no listed profile matches, SelectedProfile and ProfileName become null.
            RefreshProfiles();
            CheckValid();
            OnChanged();
        }

        bool RemoveProfileCanExecute()
        {
            // The default profile cannot be removed.
            return SelectedProfile != null && 
                SelectedProfile.Id != "#DefaultProfile";
        }
        #endregion

        #region RemoveAllProfiles
        public IAnalytic31Command RemoveAllProfiles
        {
            get;
            private set;
        }

        void RemoveAllProfilesExecute()
        {
            DataGridProfilesFactory.DeleteAllProfiles(_dataGrid);
            RefreshProfiles();
            CheckValid();
            OnChanged();
        }

        /// <summary>
        /// Enabled only when some profile other than "#DefaultProfile" exists; for example, a list
        /// holding only the default returns false, and an unloaded list also returns false.
        /// </summary>
        bool RemoveAllProfilesCanExecute()
        {
            if (Profiles != null)
                return Profiles.Any(a => a.Id != "#DefaultProfile");
            return false;
        }
        #endregion
    }
}
