using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Checkup.Process
{
    /// <summary>
    /// The retention time of the leading component of the checkup's components (the editor shows it
    /// beside the group settings); empty when no component leads.
    /// </summary>
    public class GroupRetentionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var components = value as IEnumerable<PeakWrapper>;
            var leading = components == null ? null : components.FirstOrDefault(p => p.IsLeading);
            return leading == null ? string.Empty : System.Convert.ToString(leading.Retention.Time.Value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
