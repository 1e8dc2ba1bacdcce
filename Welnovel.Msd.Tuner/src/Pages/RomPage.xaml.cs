using System.Windows.Controls;

namespace Welnovel.Msd.Tuner.Pages
{
    /// <summary>
    /// Interaction logic for RomPage.xaml
    /// </summary>
    public partial class RomPage : Page
    {
        public RomPage()
        {
            InitializeComponent();
            // The page owns its own view model instance.
            DataContext = new RomPageViewModel();
        }
    }
}
