/*
 * Gives a scan control a bindable ScanViewModel and MSConfig, both null by default with no change
 * callbacks. A plain HideScanType flag sits beside them.
 */
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;
using System.Windows;

namespace Welnovel.A4MSD.UI.UserControls.SubView
{
    public partial class ScanView
    {
        public ScanView()
        {
            InitializeComponent();
        }

        #region SetupScan
        /// <summary>
        /// Holds the scan being edited; setting it only stores the value for bindings.
        /// </summary>
        public static readonly DependencyProperty SetupScanProperty =
            DependencyProperty.Register(
              "SetupScan", typeof(ScanViewModel), typeof(ScanView),
              new PropertyMetadata(null));
        public ScanViewModel SetupScan
        {
            get { return (ScanViewModel)GetValue(SetupScanProperty); }
            set { SetValue(SetupScanProperty, value); }
        }
        #endregion
        #region Config
        /// <summary>
        /// Holds the configuration alongside the scan, null until supplied.
        /// </summary>
        public static readonly DependencyProperty ConfigProperty =
            DependencyProperty.Register(
              "Config", typeof(MSConfig), typeof(ScanView),
              new PropertyMetadata(null));
        public MSConfig Config
        {
            get { return (MSConfig)GetValue(ConfigProperty); }
            set { SetValue(ConfigProperty, value); }
        }
        #endregion

        /// <summary>
        /// Plain CLR property, not a dependency property, so XAML can set it as a literal but
        /// cannot bind it.
        /// </summary>
        public bool HideScanType { get; set; }
    }
}
