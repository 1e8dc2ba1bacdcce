/*
 * Wraps a master-detail table editor and a profile panel that share one DataGrid, and exposes that
 * grid's profile names and active profile for binding. On Loaded, and whenever the profile panel
 * reports a change, the master-detail part is re-initialized. PropertyChanged is then raised so
 * bindings re-read ActiveProfile, and also Profiles after a change. UnSubscribe is passed on to
 * the master-detail part only.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.SetupControls.Table
{
    /// <summary>
    /// Interaction logic for TableSetup.xaml
    /// </summary>
    public partial class TableSetup : CommonClasses.IAnalytic31UnSubscribe, CommonClasses.IAnalytic31ViewControl, CommonClasses.IAnalytic31ScrollableControl, INotifyPropertyChanged
    {
        public TableSetup()
        {
            InitializeComponent();
            Loaded += TableSetup_Loaded;
            tableProfile.Changed += tableProfile_Changed;
        }

        void TableSetup_Loaded(object sender, RoutedEventArgs e)
        {
            tableMasterDetail.Init();
            tableProfile.RefreshProfiles();
            OnPropertyChanged("ActiveProfile");
        }

        void tableProfile_Changed()
        {
            tableMasterDetail.Init();
            OnPropertyChanged("ActiveProfile");
            // Profiles is rebuilt on every read, so this notification is what makes bound lists
            // show the changed set of profiles.
            OnPropertyChanged("Profiles");
        }

        public string ActiveProfile
        {
            get
            {
                // The value is read straight from the grid on each access, so bindings only show
                // it as current after PropertyChanged is raised for it.
                return DataGrid.GetActiveProfile();
            }
            set
            {
                DataGrid.SetActiveProfile(value);
                OnPropertyChanged("ActiveProfile");
            }
        }

        private object _additionControl = null;
        public object AdditionControl
        {
            get { return _additionControl; }
            set
            {
                _additionControl = value;
                OnPropertyChanged("AdditionControl");
            }
        }

        /// <summary>
        /// A new list is built on every read, so changing the returned list never alters the grid's
        /// own profiles.
        /// </summary>
        public List<string> Profiles
        {
            get
            {

                var list = new List<string>();
                list.AddRange(DataGrid.GetProfilesList());
                return list;
            }
        }

        public DataGrid DataGrid
        {
            get { return tableMasterDetail.DataGrid; }
            // The chained assignment gives both children the same grid instance, while the getter
            // reads it back from the master-detail part only.
            set { tableMasterDetail.DataGrid = tableProfile.DataGrid = value; }
        }

        public void UnSubscribe()
        {
            tableMasterDetail.UnSubscribe();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class IntToVisibility : ValueConverter
    {
        /// <summary>
        /// Only counts above one are Visible: 2 gives Visible, while 1 or 0 gives Collapsed. The
        /// value must unbox to int.
        /// </summary>
        public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value > 1 ? Visibility.Visible : Visibility.Collapsed;
        }
    } 

}
