/*
 * Concrete settings with two persisted values. A setter raises PropertyChanged only when the value
 * differs, and that event is what makes CSLFileConnector save the file.
 */
namespace Welnovel.CommonSettingsLibrary
{
    public class CSLSettings : BaseSettings
    {
        private bool _showFullTime = false;
        public CSLSettings(CSLUniversalStorage storage)
            : base(storage)
        {
        }

        private double _panelStageFontSize = 20;

        public double PanelStageFontSize
        {
            get { return _panelStageFontSize; }
            set
            {
                // Compared with ==, so assigning NaN always counts as a change and raises the
                // event.
                if (_panelStageFontSize == value) return;
                _panelStageFontSize = value;
                OnPropertyChanged("PanelStageFontSize");
            }
        }

        public bool ShowFullTime
        {
            get { return _showFullTime; }
            set
            {
                if (_showFullTime == value) return;
                _showFullTime = value;
                OnPropertyChanged("ShowFullTime");
            }
        }
    }
}
