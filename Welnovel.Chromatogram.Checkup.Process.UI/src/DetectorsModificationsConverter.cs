/*
 * Lists the modification names offered for one detector on one instrument type under one document.
 * The detector id is resolved to a DetectorType, and that type's converter string is matched
 * case-insensitively against each allowed detector's English or Russian id. Matching entries give
 * their Russian modification when the thread culture is ru-RU, and their English one otherwise.
 */
namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;

    using Welnovel.Chromatogram.Checkup.Process.Helpers;

    class DetectorsModificationsConverter : MultiConverterBase<DetectorsModificationsConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var id = values[0] as string;
            var instrumentType = values[1] as string;
            // The document may be null or empty. It is compared as is and ordinally, so null
            // matches only entries whose Document is null.
            var document = values[2] as string;
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            if (string.IsNullOrEmpty(instrumentType))
            {
                return null;
            }

            // A null entry for the instrument type ends the conversion with null.
            var instrument = AllowedValues.Instance[instrumentType];
            if (instrument == null)
            {
                return null;
            }

            var detectorId = TypeDescriptor.GetConverter(typeof(DetectorType)).ConvertToString(Detectors.GetDetectorType(id, null));

            // The language is chosen from the current thread's culture, not from the culture
            // argument passed to Convert.
            return (from d in instrument.Detectors.Where(d => 
                (string.Equals(d.IdEng, detectorId, StringComparison.InvariantCultureIgnoreCase) || string.Equals(d.IdRus, detectorId, StringComparison.InvariantCultureIgnoreCase)) && 
                string.Equals(d.Document, document)).ToArray()
                    select System.Threading.Thread.CurrentThread.CurrentCulture.IetfLanguageTag == "ru-RU" ? d.ModificationRus : d.ModificationEng).ToArray();
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }
    }
}
