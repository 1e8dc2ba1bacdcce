/*
 * Code-behind for a graph setup view that only loads its XAML; the markup holds all of its
 * behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Interaction logic for GlobalGraphSetup.xaml
    /// </summary>
    public partial class GlobalGraphSetup : UserControl
    {
        public GlobalGraphSetup()
        {
            InitializeComponent();
        }
    }
}
