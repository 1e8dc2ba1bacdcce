/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    public partial class ProjectSettingsMSD : UserControl
    {
        public ProjectSettingsMSD()
        {
            InitializeComponent();
        }
    }
}
