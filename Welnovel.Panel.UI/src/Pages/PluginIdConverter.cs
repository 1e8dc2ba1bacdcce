/*
 * Converts a plugin Id string to the entry with that key in PluginFactory.Panels, and converts
 * plugin metadata back to its Id.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    internal class PluginIdConverter : ConverterBase<PluginIdConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null Id leaves the target unchanged; any other value must be a string key.
            return value == null ? Binding.DoNothing : PluginFactory.Panels[(string)value];
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var converter = value as IPluginMetadata;
            // Values that are not IPluginMetadata leave the source unchanged instead of writing
            // null.
            return converter == null ? Binding.DoNothing : converter.Id;
        }
    }
}
