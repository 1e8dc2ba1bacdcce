/*
 * Maps an AnalysisStatus to the localized string shown in the UI by building the key
 * "AnalysisStatus_" plus the member name, so Paused looks up AnalysisStatus_Paused; null input
 * yields null.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Data;

namespace LiquidAutosampler.Controls
{
    /// <summary>
    /// Conversion value property Status.
    /// </summary>
    class StatusConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            var status = (AnalysisStatus)value;

            var resource = "AnalysisStatus_" + GetState(status);

            return Properties.Resources.ResourceManager.GetString(resource);
        }

        private static string GetState(AnalysisStatus status)
        {
            // The enum's EnumConverter yields the plain member name, which must match the suffix
            // of the resource key, so renaming an enum member breaks the lookup for it.
            return TypeDescriptor.GetConverter(typeof(AnalysisStatus)).ConvertToString(status);
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }
        #endregion
    }
}
