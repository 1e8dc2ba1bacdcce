/*
 * Binds a TestVacuumSummarizingWorkMode to UI state: a two-way bool that is true only for Manual,
 * and a visibility that shows content only in Automatic mode.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.Scheduler.Tasks.Events.Model;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.TestVacuum
{
    internal class WorkModeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Manual maps to true.
            return value is TestVacuumSummarizingWorkMode && (TestVacuumSummarizingWorkMode)value == TestVacuumSummarizingWorkMode.Manual;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True becomes the mode whose underlying number is 1, and any other value, including
            // null, becomes the mode numbered 0.
            return (TestVacuumSummarizingWorkMode)(bool.Equals(value, true) ? 1 : 0);
        }
    }

    internal class SummarizeAutoVisibilityConverter : ConverterBase<SummarizeAutoVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast accepts only a TestVacuumSummarizingWorkMode, and every mode other
            // than Automatic collapses.
            return (TestVacuumSummarizingWorkMode)value == TestVacuumSummarizingWorkMode.Automatic ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
