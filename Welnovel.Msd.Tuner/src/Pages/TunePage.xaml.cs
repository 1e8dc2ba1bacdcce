/*
 * Code-behind for the tune page: it loads the page markup and binds it to a newly created
 * TunePageViewModel.
 */
using System.Windows.Controls;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Properties;
using Welnovel.UI.Chart;

namespace Welnovel.Msd.Tuner.Pages
{
    /// <summary>
    /// Interaction logic for TunePage.xaml
    /// </summary>
    public partial class TunePage : Page
    {
        public TunePage()
        {
            InitializeComponent();

            // Each page instance gets its own view model.
            DataContext = new TunePageViewModel();
        }
    }
}
