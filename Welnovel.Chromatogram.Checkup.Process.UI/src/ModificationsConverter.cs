/*
 * Lists the modification names allowed for a detector on a given instrument. The first bound value
 * is the detector name and the second is the AllowedValuesInstrument. The detector type is found
 * from the name and its string form is matched against the instrument's detector entries. Unlike
 * the MultiConverterBase converters, this converter has no shared markup-extension instance.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class ModificationsConverter : IMultiValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// A detector entry matches when its English or Russian id equals the type string, ignoring
        /// case. The modification names come back in Russian for a ru-RU thread culture and in
        /// English otherwise. With no match, the result is an empty array.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var detectorName = values[0] as string;
            var instrument = values[1] as AllowedValuesInstrument;

            // A missing detector name or a missing instrument gives null.
            if (string.IsNullOrEmpty(detectorName))
            {
                return null;
            }

            if (instrument == null)
            {
                return null;
            }

            // Get Detector Type
            var detectorId = TypeDescriptor.GetConverter(typeof(DetectorType)).ConvertToString(Checkup.Process.Helpers.Detectors.GetDetectorType(detectorName, null));

            // Get allowed values of detector modification
            return instrument.Detectors.Where(d => string.Equals(d.IdEng, detectorId, StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(d.IdRus, detectorId, StringComparison.InvariantCultureIgnoreCase)).ToArray()
                .Select(d => Thread.CurrentThread.CurrentCulture.IetfLanguageTag == "ru-RU"
                ? d.ModificationRus
                : d.ModificationEng).ToArray();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }

        #endregion
    }
}
