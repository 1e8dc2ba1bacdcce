/*
 * Code-behind for the main setup view; it only loads its XAML-defined content through
 * InitializeComponent and adds no logic of its own.
 */
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Логика взаимодействия для MainSetup.xaml
    /// </summary>
    public partial class MainSetup
    {
        public MainSetup()
        {
            InitializeComponent();
        }
    }
}
