using System;
using System.Windows.Data;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.Periphery.LAS2.UI.Converters
{
    /// <summary>
    /// Converts Error enum to Resources
    /// </summary>
    class ErrorConverter : IValueConverter
    {
        /// <summary>
        /// Convert the error itto local resources
        /// </summary>
        /// <param name="value">Value of the xaml</param>
        /// <param name="targetType">type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">language culture</param>
        /// <returns>RessourcenName or the old value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a boxed int, including null, is passed through unchanged.
            var intValue = value as int?;
            if (intValue == null)
                return value;

            // Get name of resx file
            var description = ((AsError)intValue).GetDescription();

            // Check if we found an error and return local resx error message
            return description != null ? Properties.Resources.ResourceManager.GetString(description) : value;
        }

        /// <summary>
        /// Conversion is one way only; ConvertBack always returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
