/*
 * Code-behind for a WPF UserControl whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.Controls.CalcMiddleControls
{
    /// <summary>
    /// Interaction logic for CalcMiddleChromatograms.xaml
    /// </summary>
    public partial class CalcMiddleChromatograms : UserControl
    {
        public CalcMiddleChromatograms()
        {
            InitializeComponent();
        }
    }
}
