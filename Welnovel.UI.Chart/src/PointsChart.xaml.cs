using Welnovel.UI.Chart.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.UI.Chart {
    /// <summary>
    /// PointsChart.xaml の相互作用ロジック
    /// </summary>
    public partial class PointsChart : UserControl {
        /// <summary>
        /// Child
        /// </summary>
        public static readonly DependencyProperty
        ChildProperty = DependencyProperty.Register(
          "Child", typeof(UIElement), typeof(PointsChart),
          new PropertyMetadata(
            null,        // Default value
            new PropertyChangedCallback(ChildChanged)
            ));

        public PointsPlot Plot {
            get { return _plot; }
        }

        /// <summary>
        /// Delegate method. Called when the Child property changes.
        /// </summary>
        private static void
        ChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
          var chart = (PointsChart)d;
          var oldChild = e.OldValue as UIElement;
          if (oldChild != null)
          {
              chart._plot.Children.Remove(oldChild);
          }
          chart.CallOnChildChanged();
        }

        /// <summary>
        /// CLR propery, get and set
        /// </summary>
        public UIElement Child
        {
            get { return (UIElement)GetValue(ChildProperty); }
            set { SetValue(ChildProperty, value); }
        }

        /// <summary>
        /// Called when the Child property changes.
        /// </summary>
        private void
        CallOnChildChanged()
        {
            // A null Child adds nothing; the previous child has already been removed from the plot.
            var child = Child;
            if (child == null)
            {
                return;
            }

            // Each new Child is added to the plot's children in place of the one before it.
            _plot.Children.Add(child);
        }
        public Axis AxisX
        {
          get { return _axisX; }
        }
        public Axis AxisY
        {
          get { return _axisY; }
        }

      public PointsChart()
    {
      InitializeComponent();
    }
  }
}
