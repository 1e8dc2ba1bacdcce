using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.Controls
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// Plain container; all content comes from its XAML.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
