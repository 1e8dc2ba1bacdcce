/*
 * Code-behind that only loads the control's XAML markup; all of its content is defined there.
 */
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.Controls.SubViews
{
    /// <summary>
    /// Логика взаимодействия для UpAndDownAndRight.xaml
    /// </summary>
    public partial class UpAndDownAndRight : UserControl
    {
        public UpAndDownAndRight()
        {
            InitializeComponent();
        }
    }
}
