/*
 * Code-behind that only loads the control's XAML markup in its constructor.
 */
using System.Windows.Controls;

namespace UPSMonitor
{
    public partial class TooltipControl
    {
        public TooltipControl()
        {
            InitializeComponent();
        }
    }
}
