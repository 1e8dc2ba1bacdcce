/*
 * Container control for the smart report settings. Ui binds its ReportSettingsManager to Ui's own
 * manager, and the property has no change callback, so disposing replaced managers is left to Ui.
 * TabControl exposes TcSettings, the settings tab control defined in its XAML.
 */
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Welnovel.Chromatogram.SmartReport.Process.UI.UserControls
{
    public partial class SmartReportControl 
    {
        public static readonly DependencyProperty ReportSettingsManagerProperty = DependencyProperty.Register(
                "ReportSettingsManager", typeof(ReportSettingsManager), typeof(SmartReportControl),
                new FrameworkPropertyMetadata(null));

        public ReportSettingsManager ReportSettingsManager
        {
            get { return (ReportSettingsManager)GetValue(ReportSettingsManagerProperty); }
            set { SetValue(ReportSettingsManagerProperty, value); }
        }

        public SmartReportControl()
        {
            InitializeComponent();
        }

        public TabControl TabControl
        {
            get
            {
                return TcSettings;
            }
        }


    }
}
