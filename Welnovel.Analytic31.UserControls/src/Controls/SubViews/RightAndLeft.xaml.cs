/*
 * Code-behind for a XAML sub-view whose constructor just loads its markup via InitializeComponent.
 */
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.SubViews
{
    /// <summary>
    /// Interaction logic for RightAndLeft.xaml
    /// </summary>
    public partial class RightAndLeft
    {
        public RightAndLeft()
        {
            InitializeComponent();
        }

    }
}
