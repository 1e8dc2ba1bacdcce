/*
 * Turns a stored instrument name into its AllowedValuesInstrument entry and back. It serves
 * bindings whose source holds the name and whose target holds the instrument object.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class InstrumentNameToInstrumentConverter : ConverterBase<InstrumentNameToInstrumentConverter>
    {
        #region IValueConverter Members

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var instrumentName = value as string;

            // Looks the name up through AllowedValues.Instance. A value that is not a string is
            // passed as null.
            return AllowedValues.Instance[instrumentName];
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var instrument = value as AllowedValuesInstrument;
            if (instrument == null)
            {
                return null;
            }

            // Uses the same language rule as InstrumentNameConverter: a ru-RU thread culture gives
            // the Russian id, and any other culture gives the English one.
            return Thread.CurrentThread.CurrentCulture.IetfLanguageTag == "ru-RU"
                ? instrument.IdRus
                : instrument.IdEng;
        }

        #endregion
    }
}
