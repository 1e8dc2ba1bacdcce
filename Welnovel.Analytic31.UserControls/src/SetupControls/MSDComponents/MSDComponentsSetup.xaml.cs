/*
 * Splits online peak-find settings between two child controls. Assigning OnlinePeakFindSettings
 * passes ClassicSettings to peakSearchSetup and FindPeakParams to fastPeakDetectionSetup.
 */
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.SetupControls.MSDComponents
{
    /// <summary>
    /// Interaction logic for MSDComponentsSetup.xaml
    /// </summary>
    public partial class MSDComponentsSetup : UserControl
    {
        public MSDComponentsSetup()
        {
            InitializeComponent();
        }

        public OnlinePeakFindSettings OnlinePeakFindSettings
        {
            set
            {
                _onlinePeakFindSettings = value;
                ApplySettingsToChildControl();
            }
            get { return _onlinePeakFindSettings; }
        }

        /// <summary>
        /// This runs only from the setter, so the children are refreshed only when the whole
        /// settings object is reassigned.
        /// </summary>
        private void ApplySettingsToChildControl()
        {
            var settings = _onlinePeakFindSettings;
            peakSearchSetup.Settings = settings.ClassicSettings;
            fastPeakDetectionSetup.Settings = settings.FindPeakParams;
        }

        private OnlinePeakFindSettings _onlinePeakFindSettings;
    }
}
