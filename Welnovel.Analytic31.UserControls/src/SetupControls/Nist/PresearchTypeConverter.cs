/*
 * Converts a presearch type to a bool, true only for PresearchTable, and exposes one lazily
 * created shared Instance for use in bindings.
 */
using System;
using System.Globalization;
using Welnovel.A4MSD.SearchResult.Settings;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.SetupControls.Nist
{
    /// <summary>
    /// Тип пре-поиска.
    /// </summary>
    public class PresearchTypeConverter : ValueConverter
    {
        private static PresearchTypeConverter _instance = null;
        public static PresearchTypeConverter Instance
        {
            get { return _instance ?? (_instance = new PresearchTypeConverter()); }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must unbox to int. PresearchType.PresearchTable gives true and any other
            // value gives false.
            return (int)value == (int)PresearchType.PresearchTable;
        }
    }
}
