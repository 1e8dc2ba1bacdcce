/*
 * Displays a channel's noise interval as "begin-end", with each bound rounded to three decimals.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Chromatogram.Checkup.Process.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class NoiseIntervalConverter : ConverterBase<NoiseIntervalConverter>
    {
        #region Overridden Implementation

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var chWrapper = value as ChannelWrapperBase;

            // A value that is not a ChannelWrapperBase gives null.
            if (chWrapper == null)
            {
                return null;
            }

            // For example, 1.23456 and 2.5 give "1.235-2.5". string.Format uses the current
            // culture, so the decimal mark follows that culture.
            return string.Format("{0}-{1}", Math.Round(chWrapper.BeginNoiseInterval, 3),
                Math.Round(chWrapper.EndNoiseInterval, 3));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return UnitsConverter.TokPa((double) value);
        }

        #endregion
    }
}
