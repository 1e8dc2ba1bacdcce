/*
 * Maps a SingleProcessViewType value to one of two localized resource captions for WPF bindings,
 * through one shared converter instance.
 */
using System;
using System.Globalization;
using Welnovel.Analytic31.UserControls.Controls.SingleProcessWindowControls;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Windows
{
    public class SingleProcessViewTypeConverter : ValueConverter
    {
        private static SingleProcessViewTypeConverter _instance;

        public static SingleProcessViewTypeConverter Instance
        {
            // Creates the converter on first read and returns that same object on every later
            // read.
            get { return _instance ?? (_instance = new SingleProcessViewTypeConverter()); }
        }

        /// <summary>
        /// Any value other than Settings gets the report caption; a non-SingleProcessViewType value
        /// throws on the cast.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Process selects the calculation caption; targetType, parameter and culture are
            // ignored.
            return (SingleProcessViewType)value == SingleProcessViewType.Process ? Properties.Resources.SingleProcessViewTypeConverter_Convert_Настроить_расчёт : Properties.Resources.SingleProcessViewTypeConverter_Convert_Настроить_отчёт;
        }
    }
}
