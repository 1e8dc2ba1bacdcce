/*
 * Hosts the report part of the group processing settings. On Loaded it builds a report control
 * from Settings.ReportSettings and places it in cntControl.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.SmartReport.Process.UI;

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit.NewGroupProcessing
{
	/// <summary>
	/// Interaction logic for ReportSetup.xaml
	/// </summary>
    public partial class ReportSetup : UserControl
    {
        /// <summary>
        /// One report process UI and extras object per control, reused on every rebuild.
        /// </summary>
        readonly ProcessUi _smartReport = new ProcessUi();
        readonly Extras _extras = new Extras();

        public ReportSetup()
        {
            InitializeComponent();
            Loaded += ReportSetup_Loaded;
        }

        /// <summary>
        /// Settings must be set before Loaded fires, as GroupProcessSE does on each DataContext
        /// change. Each Loaded gives the report UI a new empty ChromatogramPackage carrying only
        /// the settings' UserInfo, and it replaces the hosted content.
        /// </summary>
        void ReportSetup_Loaded(object sender, RoutedEventArgs e)
        {
            var reportSettings = Settings.ReportSettings;
            var pd = ProcessesUtils.PluginData;
            pd.Package = new ChromatogramPackage();
            pd.Package.Chromatogram.UserInfo = reportSettings.UserInfo;
            cntControl.Content = _smartReport.GetUserControl2(pd, reportSettings.Extras, _extras);
        }

        public GroupProcessSettings Settings { get; set; }
    }
}
