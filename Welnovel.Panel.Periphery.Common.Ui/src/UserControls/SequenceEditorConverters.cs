/*
 * Binding converters for the sequence editor: enum display text, an analyst name that prefers a
 * custom value, a read-only flag set when that custom value exists, and the visibility of a
 * missing-method warning. Only AnalystConverter writes back, and then only while no user name is
 * held in AccountsFlagsHelper.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.ComponentModel;

using Welnovel.Panel.Periphery.Common.Ui.Helpers;

namespace Welnovel.Panel.Periphery.Common.Ui.UserControls
{
    class EnumValueConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Uses the converter registered for the value's type to produce its display text.
            return TypeDescriptor.GetConverter(value).ConvertToString(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        #endregion

    }

    class AnalystConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string s = values[0] as string;
            string custom = values[1] as string;

            // A non-empty custom name wins: values of "A" and "B" give "B"; "A" and "" give "A".
            if (!string.IsNullOrEmpty(custom))
                return custom;

            return s;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // With no logged user name the edited text goes to the first binding; otherwise it is
            // left alone, and the custom binding is never written.
            object property = string.IsNullOrEmpty(AccountsFlagsHelper.Instance.LoggedUserName) ? value : Binding.DoNothing;
            return new object[] { property, Binding.DoNothing };
        }
    }

    internal class AnalystIsReadOnlyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            string custom = value as string;

            return !string.IsNullOrEmpty(custom);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    class MethodErrorConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            SampleInfo si = values[0] as SampleInfo;
            string method = values[1] as string;

            // Visible only when a method name is set and exists neither as given nor under the
            // project's .methods folder; for Project "P" and method "m" both "m" and P\.methods\m
            // are checked.
            return si != null && !string.IsNullOrEmpty(method) && !File.Exists(method) && !File.Exists(Path.Combine(si.Project, ".methods", method)) ?
                Visibility.Visible : Visibility.Collapsed; 
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { };
        }

        #endregion
    }

}
