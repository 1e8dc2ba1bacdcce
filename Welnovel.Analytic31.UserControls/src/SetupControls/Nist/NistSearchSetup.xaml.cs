/*
 * Code-behind for the NIST search setup control. Settings is typed as object and is a plain
 * auto-property, so it accepts any value and notifies no binding.
 */
using System.Windows.Controls;
using Welnovel.A4MSD.SearchResult.Settings;

namespace Welnovel.Analytic31.UserControls.SetupControls.Nist
{
    /// <summary>
    /// Логика взаимодействия для NistSearchSetup.xaml
    /// </summary>
    public partial class NistSearchSetup : UserControl
    {
        public NistSearchSetup()
        {
            InitializeComponent();
        }

        public object  Settings { set; get; }
    }
}
