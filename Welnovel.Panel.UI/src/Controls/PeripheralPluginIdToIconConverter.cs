/*
 * Turns a peripheral plugin id into that plugin's icon brush: the plugin is found by id in
 * PeripheralPluginManager and its Icon string is parsed by StringToBrushConverter.
 */
using System;
using System.Globalization;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    class PeripheralPluginIdToIconConverter : ConverterBase<PeripheralPluginIdToIconConverter>
    {
        readonly StringToBrushConverter _string2Brush = new StringToBrushConverter();

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var id = value as string;
            if (string.IsNullOrEmpty(id))
            {
                // A null or empty id, or an id with no plugin, gives null; an empty or unparsable
                // Icon gives that converter's placeholder brush instead.
                return null;
            }

            var plugin = PeripheralPluginManager.Instance[id];
            if (plugin == null)
            {
                return null;
            }

            return _string2Brush.Convert(plugin.Icon, null, null, CultureInfo.InvariantCulture);
        }
    }
}
