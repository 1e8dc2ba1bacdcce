/*
 * Code-behind for a XAML view that only loads its markup.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControlsNew
{
    /// <summary>
    /// Interaction logic for GraduationCacheDownEx.xaml
    /// </summary>
    public partial class GraduationCacheDownEx
    {
        public GraduationCacheDownEx()
        {
            InitializeComponent();
        }
    }
}
