/*
 * WPF control for a cascading choice: station, then place, then transformer, then sampling place.
 * Each selection change queries the database through Connection and fills the next list. Each list
 * property raises PropertyChanged under its own name when assigned, and the handlers assign new
 * collections rather than adding items, so bindings follow the replacement. Connection and
 * PlaceList/TransformerList must be set before any selection fires, because the handlers use them
 * without null checks. Process.GetUserControl sets all of these.
 */
using Welnovel.Chromatogram.Energy.Process.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Chromatogram.Energy.Process.UI
{
    /// <summary>
    /// Interaction logic for ProcessUI.xaml
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class ProcessUI: UserControl, INotifyPropertyChanged
    {
       
        /// <summary>
        /// Supplied by the creator and shared with it; this class never opens or closes it.
        /// </summary>
        public GetDataBase Connection { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        private EnergySettings _settings;
        public EnergySettings Settings
        {
            get { return _settings; }
            set
            {
                // The field is assigned before Raise, so handlers that read Settings during the
                // notification see the new value.
                _settings = value;
                PropertyChanged.Raise(this, "Settings");
            }
        }

        private ObservableCollection<string> _stationList;
        public ObservableCollection<string> StationList
        {
            get { return _stationList; }
            set
            {
                _stationList = value;
                PropertyChanged.Raise(this, "StationList");
            }
        }

        private ObservableCollection<string> _placeList;
        public ObservableCollection<string> PlaceList
        {
            get { return _placeList; }
            set
            {
                _placeList = value;
                PropertyChanged.Raise(this, "PlaceList");
            }
        }

        private ObservableCollection<string> _transformerList;
        public ObservableCollection<string> TransformerList
        {
            get { return _transformerList; }
            set
            {
                _transformerList = value;
                PropertyChanged.Raise(this, "TransformerList");
            }
        }



        private ObservableCollection<string> _factorIncreaseList;
        public ObservableCollection<string> FactorIncreaseList
        {
            get { return _factorIncreaseList; }
            set
            {
                _factorIncreaseList = value;
                PropertyChanged.Raise(this, "FactorIncreaseList");
            }
        }

        private ObservableCollection<string> _factorDecreaseList;
        public ObservableCollection<string> FactorDecreaseList
        {
            get { return _factorDecreaseList; }
            set
            {
                _factorDecreaseList = value;
                PropertyChanged.Raise(this, "FactorDecreaseList");
            }
        }

        private ObservableCollection<string> _samplingPlaceList;
        public ObservableCollection<string> SamplingPlaceList
        {
            get { return _samplingPlaceList; }
            set
            {
                _samplingPlaceList = value;
                PropertyChanged.Raise(this, "SamplingPlaceList");
            }
        }

        public ProcessUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Doubles every single quote so the value fits inside a quoted SQL literal; "it's" becomes
        /// "it''s". A null selection returns null, which string concatenation turns into nothing,
        /// giving a literal of ''.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value?.ToString().Replace("'", "''");
        }

        private void Station_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The old collection is emptied before it is replaced, so a view still holding the old
            // reference shows no stale places.
            PlaceList.Clear();
            // Places are reached through TransformerPassportTable, which links each transformer to
            // a station and a place. DISTINCT collapses a place that holds several transformers of
            // the chosen station into one entry.
            PlaceList = new ObservableCollection<string>(Connection.GetStringCollection("SELECT DISTINCT TransformerPlace.TransformerPlace FROM TransformerStation INNER JOIN (TransformerPlace INNER JOIN TransformerPassportTable ON TransformerPlace.TransformerPlaceKey = TransformerPassportTable.TransformerPlaceKey) ON TransformerStation.TransformerStationKey = TransformerPassportTable.TransformerStationKey WHERE TransformerStation.TransformerStation='" + EscapeSql(StationCmbx.SelectedItem) + "';", "TransformerPlace.TransformerPlace"));
        }
        private void Place_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TransformerList.Clear();
            // Filters on both the station and the place selections, so a place name shared by two
            // stations yields only this station's transformers. There is no DISTINCT, so each
            // passport row gives one entry.
            TransformerList = new ObservableCollection<string>(Connection.GetStringCollection("SELECT TransformerPassportTable.TransformerName FROM TransformerStation INNER JOIN (TransformerPlace INNER JOIN TransformerPassportTable ON TransformerPlace.TransformerPlaceKey=TransformerPassportTable.TransformerPlaceKey) ON TransformerPassportTable.TransformerStationKey=TransformerStation.TransformerStationKey WHERE TransformerStation.TransformerStation='" + EscapeSql(StationCmbx.SelectedItem) + "' AND TransformerPlace.TransformerPlace='" + EscapeSql(PlaceCmbx.SelectedItem) + "';", "TransformerPassportTable.TransformerName"));
        }
        private void Transformer_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Filters by transformer name alone, not by station or place. DISTINCT collapses a
            // sampling place that appears in many analysis passports. Unlike the other two
            // handlers, this one does not clear the old list before replacing it.
            SamplingPlaceList = new ObservableCollection<string>(Connection.GetStringCollection("SELECT DISTINCT AnalysPassportTable.SamplingPlace FROM AnalysPassportTable INNER JOIN TransformerPassportTable ON AnalysPassportTable.TransformerKey=TransformerPassportTable.TransformerKey WHERE TransformerPassportTable.TransformerName='" + EscapeSql(TransformerCmbx.SelectedItem) + "';", "SamplingPlace"));
        }

    }
}
