/*
 * Code-behind that only loads the XAML layout and declares no members beyond its constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.SpecialControls;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    public partial class ProjectSettingsSetup
    {
        public ProjectSettingsSetup()
        {
            InitializeComponent();
        }
    }
}
