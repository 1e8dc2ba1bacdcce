/*
 * Wraps a plot and its X and Y axes in a user control and exposes all three read-only for other
 * code to drive.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.UI.Chart
{
    public partial class IsoChart : UserControl
    {
        public IsoPlot Plot { get { return _plot; } }

        public Axis AxisX { get { return _axisX; } }

        public Axis AxisY { get { return _axisY; } }

        public IsoChart()
        {
            InitializeComponent();
        }
    }
}
