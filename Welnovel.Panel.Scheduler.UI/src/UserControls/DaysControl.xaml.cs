/*
 * Code-behind for a user control that loads its XAML and exposes a Day dependency property holding
 * a SchedulerDayOfWeek, defaulting to the enum's default value, so markup can bind a day to it.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Scheduler.Model;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// Interaction logic for DaysControl.xaml
    /// </summary>
    public partial class DaysControl : UserControl
    {
        public static readonly DependencyProperty DayProperty = DependencyProperty.Register("Day", typeof(SchedulerDayOfWeek), typeof(DaysControl), new PropertyMetadata(default(SchedulerDayOfWeek)));

        public DaysControl()
        {
            InitializeComponent();
        }

        public SchedulerDayOfWeek Day
        {
            get { return (SchedulerDayOfWeek)GetValue(DayProperty); }
            set { SetValue(DayProperty, value); }
        }
    }
}
