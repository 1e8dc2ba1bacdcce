/*
 * Code-behind that only loads the control's XAML through InitializeComponent and adds no logic of
 * its own.
 */
using System.Windows.Controls;

namespace Welnovel.Periphery.TDS2.UI.Controls
{
    /// <summary>
    /// Interaction logic for ModeColumnViewControl.xaml
    /// </summary>
    public partial class ModeColumnViewControl : UserControl
    {
        public ModeColumnViewControl()
        {
            InitializeComponent();
        }
    }
}
