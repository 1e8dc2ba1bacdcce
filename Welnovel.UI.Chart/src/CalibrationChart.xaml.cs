/*
 * Hosts a calibration plot with two axes and feeds the plot the peak given as DataContext.
 */
namespace Welnovel.UI.Chart
{
    using System.Windows;
    using System.Windows.Controls;
    using Welnovel.Chromatogram.Model;

    /// <summary>
    ///   CalibrationChart.xaml 的交互逻辑
    /// </summary>
    public partial class CalibrationChart : UserControl
    {
        public CalibrationPlot Plot
        {
            get { return _plot; }
        }

        public Axis AxisX
        {
            get { return _axisX; }
        }

        public Axis AxisY
        {
            get { return _axisY; }
        }

        /// <summary>
        /// A null DataContext clears the plot. A Peak is wrapped together with its owning
        /// ChromatogramPackage. Any other object leaves the current peak in place.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                Plot.Peak = null;
                return;
            }

            var peak = e.NewValue as Peak;
            if (peak == null)
                return;

            Plot.Peak = new PeakWrapper(peak, peak.FindOwner<ChromatogramPackage>());
        }

        public CalibrationChart()
        {
            InitializeComponent();
        }
    }
}
