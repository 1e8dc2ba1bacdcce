/*
 * Converts a double to text and back using the thread's current culture rather than the culture
 * argument.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class DoubleConverter : ConverterBase<DoubleConverter>
    {
        #region Overridden Implementation

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double) value).ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// In a culture whose decimal separator is a comma, "1,5" becomes 1.5. Input that is not a
        /// string, or that fails to parse, is returned unchanged, so the exception never reaches
        /// the binding.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var str = value as string;
                
                if(str != null)
                    return System.Convert.ToDouble(str, System.Globalization.CultureInfo.CurrentCulture);
            }
            catch
            {
                
            }

            return value;
        }

        #endregion
    }
}
