/*
 * Code-behind for a control that holds a FindPeakParams object in Settings, a plain auto-property
 * that notifies no binding when it is assigned.
 */
using System.Windows.Controls;
using Welnovel.A4MSD.SearchResult.Utils;

namespace Welnovel.Analytic31.UserControls.SetupControls.MSDComponents
{
    /// <summary>
    /// Логика взаимодействия для FastPeakDetectionSetup.xaml
    /// </summary>
    public partial class FastPeakDetectionSetup : UserControl
    {
        public FastPeakDetectionSetup()
        {
            InitializeComponent();
        }

        public FindPeakParams Settings { set; get; }
    }
}
