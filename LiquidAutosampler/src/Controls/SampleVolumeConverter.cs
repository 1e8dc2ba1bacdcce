/*
 * Turns an AnalysisStatus value into localized display text for WPF bindings: the enum member name
 * gets the prefix "AnalysisStatus_" and is looked up in the resources, so Finished reads the
 * AnalysisStatus_Finished entry.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace LiquidAutosampler.Controls
{
    class SampleVolumeConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // A value of any other type throws InvalidCastException here, and a resource key that
            // is missing makes GetString return null.
            var status = (AnalysisStatus)value;

            var resource = "AnalysisStatus_" + GetState(status);

            return Properties.Resources.ResourceManager.GetString(resource);
        }

        private static string GetState(AnalysisStatus status)
        {
            return TypeDescriptor.GetConverter(typeof(AnalysisStatus)).ConvertToString(status);
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }
        #endregion
    }
}
