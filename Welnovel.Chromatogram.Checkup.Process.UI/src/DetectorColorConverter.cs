/*
 * Looks up a detector's brush for a multi-binding. The first bound value is a detector name and
 * the second is a DetectorPresenters list. The result is the Foreground of the first presenter
 * whose Name matches, or null when there is no name, no list or no match.
 */
namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    using System;
    using System.Globalization;
    using System.Linq;

    class DetectorColorConverter : MultiConverterBase<DetectorColorConverter>
    {
        /// <summary>
        /// Converts values to get the color for detector
        /// </summary>
        /// <param name="values">values</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>brush of the detector</returns>
        public override object Convert(
            object[] values, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            // An empty or null name returns before values[1] is read, so a missing list is only
            // looked at once a name exists.
            string name = values[0] as string;
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            var presenters = values[1] as DetectorPresenters;
            if (presenters == null)
            {
                return null;
            }

            // The == comparison is ordinal and case-sensitive, and when two presenters share a
            // name the earlier one's brush is used.
            var presenter = presenters.FirstOrDefault(d => d.Name == name);
            return presenter == null ? null : presenter.Foreground;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion back returns an empty array instead of any source values.
            return new object[0];
        }
    }
}
