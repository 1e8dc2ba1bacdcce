namespace Welnovel.AnalogTransmitter.DataProvider.GlobalError
{
    using System;
    using System.Globalization;
    using System.Windows;
    using Welnovel.Converter.Common.CommonControls;

    /// <summary>
    /// Конвертер видимости с инверсией
    /// </summary>
    class BoolToVisibilityInvConverter : ConverterBase<BoolToVisibilityInvConverter>
    {
        /// <summary>
        /// Возвращает Collapsed для true, иначе Visible
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true collapses. False, null and any non-bool value stay Visible.
            return true.Equals(value) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
