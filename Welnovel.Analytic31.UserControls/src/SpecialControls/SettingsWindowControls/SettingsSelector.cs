/*
 * A multi-value converter that returns the first bound value, or the second when the first is
 * null. If MakeStandartCheck rejects the values for a count of two, the binding target is left
 * unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls
{
    public class SettingsSelector : MultiValueConverter
    {
        private static SettingsSelector _instance;
        /// <summary>
        /// A shared instance created on first use, for bindings to reference.
        /// </summary>
        public static SettingsSelector Instance
        {
            get { return _instance ?? (_instance = new SettingsSelector()); }
        }

        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!MakeStandartCheck(values, 2))
                return Binding.DoNothing;

            return values[0] ?? values[1];
        }
    }
}
