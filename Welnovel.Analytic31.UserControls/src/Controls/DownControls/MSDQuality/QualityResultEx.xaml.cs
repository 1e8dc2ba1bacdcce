/*
 * Wraps the qualityResult control defined in XAML so the outer view exposes its graph
 * synchronisation settings.
 */
namespace Welnovel.Analytic31.UserControls.Controls.DownControls.MSDQuality
{
    using System.Windows;
    using System.Windows.Controls;
    using CommonClasses;
    using CommonClasses.UI;

    /// <summary>
    /// Interaction logic for QualityResultEx.xaml
    /// </summary>
    public partial class QualityResultEx : UserControl, IAnalytic31ViewControl  
    {
        public QualityResultEx()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes go straight to the inner control; nothing is stored here.
        /// </summary>
        public SynchroGraphSettings SynchroGraphSettings
        {
            get { return qualityResult.SynchroGraphSettings; }
            set { qualityResult.SynchroGraphSettings = value; }
        }
    }
}
