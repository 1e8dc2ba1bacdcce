/*
 * Lets the user edit export settings by filling station, place, transformer, sampling-place and
 * factor lists from a database whose path is read from the registry. When the DataContext becomes
 * an ExportMiddleToEnergySettings, the control stores it, opens the database and loads the
 * top-level lists. If the combo boxes already hold selections, it also loads the dependent lists,
 * then seeds dates, operators and fixed numeric defaults from the last chromatogram of the first
 * group. The selection handlers cascade: a station reloads places, a place reloads transformers,
 * and a transformer reloads sampling places. Each query is filtered by the combo boxes' current
 * selections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.ExportMiddleToEnergy.Helpers;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.Analytic31.ExportMiddleToEnergy.SettingsEdit
{

    public partial class ExportMiddleToEnergySettingsEditControl : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Shared by all queries in this control; it is opened only inside GetBaseCollection, so
        /// the selection handlers rely on that call having succeeded first.
        /// </summary>
        public LiteDbConnection Connection = new LiteDbConnection();
        private ExportMiddleToEnergySettings _settings;
        private ObservableCollection<string> _stationList;
        private ObservableCollection<string> _placeList;
        private ObservableCollection<string> _transformerList;
        private ObservableCollection<string> _factorIncreaseList;
        private ObservableCollection<string> _factorDecreaseList;
        private ObservableCollection<string> _samplingPlaceList;
        private ISelectorChromatogram _source;
        /// <summary>
        /// Depth flags handed to ChromatogramPackageSerializer.Deserialize when reading the last
        /// chromatogram; the value is used as given.
        /// </summary>
        private const ChromatogramPackageDepth ChromatogramLoadDepth = (ChromatogramPackageDepth)0x700F;
        #endregion

        public ExportMiddleToEnergySettingsEditControl()
        {
            InitializeComponent();

            // Lists start empty so bindings see non-null collections before any database load
            // happens.
            _stationList = new ObservableCollection<string>();
            _factorIncreaseList = new ObservableCollection<string>();
            _factorDecreaseList = new ObservableCollection<string>();
            _placeList = new ObservableCollection<string>();
            _transformerList = new ObservableCollection<string>();
            _samplingPlaceList = new ObservableCollection<string>();

            // All database loading is deferred until a DataContext is assigned.
            DataContextChanged += ExportMiddleToEnergySettingsEditControlDataContextChanged;
        }

        /// <summary>
        /// Settings is assigned before the null check, so clearing the DataContext also clears
        /// Settings. It must be set before GetBaseCollection, which reads Settings.GroupsInfo.
        /// Chromatograms are bound only when the database opened and the lists loaded.
        /// </summary>
        void ExportMiddleToEnergySettingsEditControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var setting = DataContext as ExportMiddleToEnergySettings;

            Settings = setting;

            if (setting == null) return;
            if (!GetBaseCollection()) return;

            Source.BindChromatograms(setting.GroupsInfo[0], "Chromatograms", "Project");
            // Takes the project id from View, so View must be assigned before the DataContext
            // changes.
            Source.ProjectId = View.OpenedProjectId;
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the same instance is assigned again.
        /// </summary>
        public ExportMiddleToEnergySettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        #region IAnalytic31ViewControl Members

        public IAnalytic31View View { get; set; }

        public void RegisterIn(UniversalStorage storage)
        {
        }



        #endregion

        public event Action<bool> DataValidChanged;
        
        #region Front-End interaction

        /// <summary>
        /// Each list setter swaps in a new collection instance and raises PropertyChanged, because
        /// the handlers replace lists rather than edit them in place.
        /// </summary>
        public ObservableCollection<string> StationList
        {
            get
            {
                return _stationList;
            }
            set
            {
                _stationList = value;
                OnPropertyChanged("StationList");
            }
        }

        public ObservableCollection<string> PlaceList
        {
            get { return _placeList; }
            set
            {
                _placeList = value;
                OnPropertyChanged("PlaceList");
            }
        }

        public ObservableCollection<string> TransformerList
        {
            get { return _transformerList; }
            set
            {
                _transformerList = value;
                OnPropertyChanged("TransformerList");
            }
        }

        public ObservableCollection<string> FactorIncreaseList
        {
            get { return _factorIncreaseList; }
            set
            {
                _factorIncreaseList = value;
                OnPropertyChanged("FactorIncreaseList");
            }
        }

        public ObservableCollection<string> FactorDecreaseList
        {
            get { return _factorDecreaseList; }
            set
            {
                _factorDecreaseList = value;
                OnPropertyChanged("FactorDecreaseList");
            }
        }

        public ObservableCollection<string> SamplingPlaceList
        {
            get { return _samplingPlaceList; }
            set
            {
                _samplingPlaceList = value;
                OnPropertyChanged("SamplingPlaceList");
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Clearing first empties the old collection for anything still bound to it; the new
        /// collection then replaces it and notifies bindings.
        /// </summary>
        private void Station_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PlaceList.Clear();
            PlaceList = new ObservableCollection<string>(Connection.GetStringCollection("SELECT DISTINCT TransformerPlace.TransformerPlace FROM TransformerStation INNER JOIN (TransformerPlace INNER JOIN TransformerPassportTable ON TransformerPlace.TransformerPlaceKey = TransformerPassportTable.TransformerPlaceKey) ON TransformerStation.TransformerStationKey = TransformerPassportTable.TransformerStationKey WHERE TransformerStation.TransformerStation='" + EscapeSqlValue(StationCmbx.SelectedItem) + "';", "TransformerPlace.TransformerPlace"));
        }

        private void Place_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TransformerList.Clear();
            TransformerList = new ObservableCollection<string>(Connection.GetStringCollection("SELECT TransformerPassportTable.TransformerName FROM TransformerStation INNER JOIN (TransformerPlace INNER JOIN TransformerPassportTable ON TransformerPlace.TransformerPlaceKey=TransformerPassportTable.TransformerPlaceKey) ON TransformerPassportTable.TransformerStationKey=TransformerStation.TransformerStationKey WHERE TransformerStation.TransformerStation='" + EscapeSqlValue(StationCmbx.SelectedItem) + "' AND TransformerPlace.TransformerPlace='" + EscapeSqlValue(PlaceCmbx.SelectedItem) + "';", "TransformerPassportTable.TransformerName"));
        }

        /// <summary>
        /// Unlike the other two handlers, the old sampling-place collection is replaced without
        /// being cleared first.
        /// </summary>
        private void Transformer_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SamplingPlaceList = new ObservableCollection<string>(
                 Connection.GetStringCollection("SELECT DISTINCT AnalysPassportTable.SamplingPlace FROM AnalysPassportTable INNER JOIN TransformerPassportTable ON AnalysPassportTable.TransformerKey=TransformerPassportTable.TransformerKey WHERE TransformerPassportTable.TransformerName='" + EscapeSqlValue(TransformerCmbx.SelectedItem) + "';", "SamplingPlace"));
        }

#endregion

        /// <summary>
        /// Null becomes an empty string; each single quote is doubled, so O'Neil becomes O''Neil
        /// inside the quoted literal.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns false, leaving every list and setting untouched, when the registry path names no
        /// existing file (this is logged) or the connection fails to open. Otherwise it fills the
        /// lists, updates Settings and returns true. Requires Settings to be non-null.
        /// </summary>
        private bool GetBaseCollection()
        {
                string databasePath = Registr.GetRegistrValue(@"\Welnovel\Energetic3", @"DataBase");
                if (!File.Exists(databasePath))
                {               
                    StaticLog.LogInfo(Welnovel.Analytic31.ExportMiddleToEnergy.SettingsEdit.Properties.Resources.EnergyProcess_DatabaseNotFound);
                    return false;
                }

                if (!Connection.Open(databasePath))
                {
                    return false;
                }

                FactorIncreaseList = new ObservableCollection<string>(Connection.GetStringCollection("SELECT * FROM FactorIncrease;", "FactorIncrease"));
                FactorDecreaseList = new ObservableCollection<string>(Connection.GetStringCollection("SELECT * FROM FactorDecrease;", "FactorDecrease"));
                StationList = new ObservableCollection<string>(Connection.GetStringCollection("SELECT DISTINCT * FROM TransformerStation;", "TransformerStation"));

                // A station already selected in the combo box reloads places right away instead of
                // waiting for a selection event; transformers likewise depend on a selected place.
                if (StationCmbx.SelectedItem != null)
                   PlaceList = new ObservableCollection<string>(Connection.GetStringCollection("SELECT DISTINCT TransformerPlace.TransformerPlace FROM TransformerStation INNER JOIN (TransformerPlace INNER JOIN TransformerPassportTable ON TransformerPlace.TransformerPlaceKey = TransformerPassportTable.TransformerPlaceKey) ON TransformerStation.TransformerStationKey = TransformerPassportTable.TransformerStationKey WHERE TransformerStation.TransformerStation='" + EscapeSqlValue(StationCmbx.SelectedItem) + "';", "TransformerPlace.TransformerPlace"));

                if (PlaceCmbx.SelectedItem != null)
                   TransformerList = new ObservableCollection<string>(Connection.GetStringCollection("SELECT TransformerPassportTable.TransformerName FROM TransformerStation INNER JOIN (TransformerPlace INNER JOIN TransformerPassportTable ON TransformerPlace.TransformerPlaceKey=TransformerPassportTable.TransformerPlaceKey) ON TransformerPassportTable.TransformerStationKey=TransformerStation.TransformerStationKey WHERE TransformerStation.TransformerStation='" + EscapeSqlValue(StationCmbx.SelectedItem) + "' AND TransformerPlace.TransformerPlace='" + EscapeSqlValue(PlaceCmbx.SelectedItem) + "';", "TransformerPassportTable.TransformerName"));

                // Requires GroupsInfo to have at least one entry.
                var gi = Settings.GroupsInfo[0];

                var lastChromatogram = gi.Chromatograms.LastOrDefault();
                if (lastChromatogram != null)
                {
                    // Drops the first six characters of the stored identifier and prefixes "C", so
                    // "abcdefXYZ" is deserialized as "CXYZ".
                    var package = ChromatogramPackageSerializer.Deserialize("C" + lastChromatogram.Remove(0, 6), ChromatogramLoadDepth);

                    Settings.AnalyseDate = package.Chromatogram.AnalyseDate;
                    Settings.SamplingDate = package.Chromatogram.Sample.SamplingDate;

                    // Both operator fields take the chromatogram's User value.
                    Settings.SamplingOperator = package.Chromatogram.User;

                    Settings.OperatorAnalysis = package.Chromatogram.User;
                }
                else
                {
                    // With no chromatograms, both dates become the current time and both operators
                    // become "-".
                    Settings.AnalyseDate = DateTime.Now;
                    Settings.SamplingDate = DateTime.Now;
                    Settings.SamplingOperator = "-";
                    Settings.OperatorAnalysis = "-";
                }

                // These values overwrite whatever the settings held each time the database loads
                // successfully.
                Settings.AmountGasBuble = 0.065;
                Settings.AmountOil = 10;
                Settings.LesserSizeBuble = .5;
                Settings.BiggerSizeBuble = .5;
            return true;
        }

        public ISelectorChromatogram Source
        {
            // Created once on first access and reused afterwards.
            get { return _source ?? (_source = BuilderSelectorChromatogram.CreateSelectorChromatogram()); }
        }

        #region UI
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps an unsubscribe between the null check and the call from
            // causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
