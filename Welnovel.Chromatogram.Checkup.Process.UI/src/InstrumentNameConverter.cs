/*
 * Shows an AllowedValuesInstrument by its Russian id when the thread culture is exactly ru-RU, and
 * by its English id otherwise. The display is one-way.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class InstrumentNameConverter : ConverterBase<InstrumentNameConverter>
    {
        #region IValueConverter Members

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var instrument = value as AllowedValuesInstrument;
            // A null value, or a value of another type, gives null and clears the displayed text.
            if (instrument == null)
            {
                return null;
            }

            // The thread culture, not the culture argument, decides the language.
            return Thread.CurrentThread.CurrentCulture.IetfLanguageTag == "ru-RU"
                ? instrument.IdRus
                : instrument.IdEng;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        #endregion
    }
}
