/*
 * Hosts the standard-volume settings editor for one chromatogram package. GetControl is the only
 * way to build it, and it sets the package and the settings, each of which raises PropertyChanged
 * so bindings refresh. On load the control recalculates the standard volume and publishes Settings
 * again. ChannelsManager is built lazily from the package's chromatogram.
 */
namespace Welnovel.Chromatogram.StdVolume.Process.UI
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;
    using Welnovel.Chromatogram.StdVolume.Process.UI.Properties;

    /// <summary>
    /// Interaction logic for Process.xaml.
    /// </summary>
    public partial class StdVolumeProcessUI : INotifyPropertyChanged
    {
        private RegimeParser _regimeParser;
        private ChromatogramPackage _chromatogramPackage;
        private StdVolumeSettings _settings;

        private DiagnosticsChannelsManager _channelsManager;

        /// <summary>
        /// Property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public StdVolumeSettings Settings
        {
            get
            {
                return _settings;
            }

            private set
            {
                _settings = value;
                PropertyChanged.Raise(this, "Settings");
            }
        }

        public static StdVolumeProcessUI GetControl(ChromatogramPackage chromatogramPackage, StdVolumeSettings settings)
        {
            return new StdVolumeProcessUI
                {
                    ChromatogramPackage = chromatogramPackage, 
                    Settings = settings
                };
        }

        /// <summary>
        /// Private, so instances come only from GetControl, which fills in the package and
        /// settings.
        /// </summary>
        private StdVolumeProcessUI()
        {
            InitializeComponent();
        }

        private void PressureChecked(object sender, RoutedEventArgs e)
        {
        }

        protected ChromatogramPackage ChromatogramPackage
        {
            get
            {
                return _chromatogramPackage;
            }

            private set
            {
                _chromatogramPackage = value;
                PropertyChanged.Raise(this, "ChromatogramPackage");
            }
        }

        private void TemperatureChecked(object sender, RoutedEventArgs e)
        {
        }

        public DiagnosticsChannelsManager ChannelsManager
        {
            get
            {
                // Created once from the package's chromatogram and kept after that; while no
                // package is set it returns null and tries again on the next read.
                return _channelsManager 
                    ?? (_channelsManager = ChromatogramPackage == null
                            ? null
                            : new DiagnosticsChannelsManager(ChromatogramPackage.Chromatogram));
            }
        }

        #region Events
        private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs both checkbox handlers, with the checkboxes as senders, whenever the data
            // context changes.
            PressureChecked(chbPressure, new RoutedEventArgs());
            TemperatureChecked(chbTemperature, new RoutedEventArgs());
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            var settings = Settings;
            // CalcStdVolume is called on the current settings object, which must be non-null here.
            settings.CalcStdVolume();

            // Setting null and then the same object again makes bindings on Settings see two
            // changes, so values from CalcStdVolume are read again.
            Settings = null;
            Settings = settings;
        }
        #endregion
    }
}
