using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.SubViews
{
    /// <summary>
    /// Interaction logic for DownAndUp.xaml
    /// </summary>
    public partial class DownAndUp
    {
        /// <summary>
        /// A layout view with no logic of its own; its structure is defined in XAML.
        /// </summary>
        public DownAndUp()
        {
            InitializeComponent();
        }


    }
}
