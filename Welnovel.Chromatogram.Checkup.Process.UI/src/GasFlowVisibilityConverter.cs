/*
 * Returns Visible only while acquisition is on and the leading peak comes from a channel whose
 * name has the required detector prefix. The first bound value is the acquisition flag and the
 * second is the peak collection. The leading peak is the first one with IsLeading set.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Welnovel.Chromatogram.Checkup.Process.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class GasFlowVisibilityConverter : MultiConverterBase<GasFlowVisibilityConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A binding that is not yet resolved yields UnsetValue. Returning DoNothing avoids
            // casting it and keeps the current visibility.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
                return Binding.DoNothing;

            var isAcquisition = (bool)values[0];

            var peaks = values[1] as SensitiveObservableCollection<PeakWrapper>;

            if(peaks != null)
            {
                var leadingPeak =
                peaks.FirstOrDefault(c => c.IsLeading);

                if (leadingPeak != null)
                {
                    // A peak without a channel name cannot be matched, so the result is Collapsed.
                    if (string.IsNullOrEmpty(leadingPeak.ChannelName)) return Visibility.Collapsed;

                    // The prefix is the DetectorType.Tid value as rendered by its TypeConverter.
                    // Visible needs both that prefix and an active acquisition.
                    return (leadingPeak.ChannelName.StartsWith(TypeDescriptor.GetConverter(DetectorType.Tid).ConvertToString((DetectorType.Tid)) ?? "") ||
                        leadingPeak.ChannelName.StartsWith(TypeDescriptor.GetConverter(DetectorType.Tid).ConvertToString((DetectorType.Tid)) ?? "")) &&
                        isAcquisition
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                }
            }

            // A missing collection or a missing leading peak also gives Collapsed.
            return Visibility.Collapsed;
        }
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }
    }
}
