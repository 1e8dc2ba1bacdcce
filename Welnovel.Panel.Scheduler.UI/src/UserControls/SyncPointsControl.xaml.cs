/*
 * Code-behind for a control that exposes a SyncPoints collection as a dependency property that
 * markup can bind. It also defines IdToColorConverter, whose output does not depend on its input.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// SyncPointsControl.xaml 的交互逻辑
    /// </summary>
    public partial class SyncPointsControl
    {
        public static readonly DependencyProperty SyncPointsProperty = DependencyProperty.Register(
            "SyncPoints", typeof (IEnumerable<SchedulerSyncPoint>), typeof (SyncPointsControl),
            new FrameworkPropertyMetadata(null, SyncPointsChanged));

        private static void SyncPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public IEnumerable<SchedulerSyncPoint> SyncPoints
        {
            get { return (IEnumerable<SchedulerSyncPoint>) GetValue(SyncPointsProperty); }
            set { SetValue(SyncPointsProperty, value); }
        }

        public SyncPointsControl()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Ignores value, parameter and culture, and returns a new brush of one fixed opaque color on
    /// each call.
    /// </summary>
    internal class IdToColorConverter : ConverterBase<IdToColorConverter>
    {
        public override object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return new SolidColorBrush(Color.FromArgb(0xff, 0x20, 0x4b, 0x95));
        }
    }
}
