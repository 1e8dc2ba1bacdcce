/*
 * Two binding converters: one ignores its input and reports whether the current account has the
 * Configuration permission, and the other turns an instrument and a flag into a Visibility.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Account;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Profile;

namespace Welnovel.Panel.UI.Selectors
{
    class ConfigPremissionConverter : ConverterBase<ConfigPremissionConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The permission is checked anew on every conversion; the bound value only causes the
            // converter to be called.
            return AccountManager.Instance.CheckPermissions(Permissions.Configuration);
        }      
    }

    class RemoveConfigVisibilityConverter : MultiConverterBase<RemoveConfigVisibilityConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Visible only when values[0] implements IRemoveConfigSupport and values[1] equals a
            // boxed true; a string "True" or a null still collapses the element.
            if (!(values[0] is IRemoveConfigSupport) || !Equals(values[1], true))
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }
    }
}
