/*
 * Code-behind for the graduation top menu view; the constructor only loads the XAML markup.
 */
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.GraduationControls;
using Welnovel.Analytic31.UserControls.Controls.GraduationControls.SubControls;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControlsNew
{
    /// <summary>
    /// Interaction logic for GraduationUpMenu.xaml
    /// </summary>
    public partial class GraduationUpMenu
    {
        public GraduationUpMenu()
        {
            InitializeComponent();
        }
    }
}
