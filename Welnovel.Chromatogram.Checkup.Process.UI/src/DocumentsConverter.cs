/*
 * Gives the distinct documents named by an instrument type's allowed detectors, for a
 * multi-binding whose first value is the instrument type. Returns null when the type is empty or
 * has no entry.
 */
namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    using System;
    using System.Globalization;
    using System.Linq;

    class DocumentsConverter : MultiConverterBase<DocumentsConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var instrumentType = values[0] as string;
            if (string.IsNullOrEmpty(instrumentType))
            {
                return null;
            }

            var instrument = AllowedValues.Instance[instrumentType];
            if (instrument == null)
            {
                return null;
            }

            // Distinct keeps first occurrences, so detectors with documents A, B, A, C yield C, B,
            // A. The query is lazy and runs when the binding enumerates it.
            return instrument.Detectors.Select(d => d.Document).Distinct().Reverse();
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }
    }
}
