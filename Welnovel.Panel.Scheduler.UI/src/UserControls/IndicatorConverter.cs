/*
 * Picks a status brush for a peripheral from two bound values: the plugin and its connection flag.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class IndicatorConverter : IMultiValueConverter
    {
        /// <summary>
        /// The three brushes are set from outside, usually in XAML. An unset brush makes the
        /// matching state convert to null.
        /// </summary>
        public Brush IndicatorRed { get; set; }
        public Brush IndicatorGreen { get; set; }
        public Brush IndicatorGray { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A passive plugin wins over the connection flag and always shows gray. A connection
            // value that is not a bool counts as disconnected, which gives red.
            var isPassive = values[0] is IPassivePeripheralPlugin;
            var isConnected = values[1] as bool? ?? false;
            if (isPassive)
                return IndicatorGray;
            return isConnected ? IndicatorGreen : IndicatorRed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }
    }
}
