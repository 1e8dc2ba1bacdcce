/*
 * Converts a Param into the editor control supplied by its simple external edit plugin, or returns
 * null when the value is not a Param or no plugin is registered.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.UI.Controls.TemplateSelectors
{

    class SimpleExtEditConverter : ConverterBase<SimpleExtEditConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = value as Param;
            if (param == null)
                return null;
            // Uses the same key order as the template selector: the device-specific key first,
            // then ParamId alone.
            var ext = SimpleExtEditPluginManager.Instance[param.Id.DeviceId + "_" + param.Id.ParamId] ?? SimpleExtEditPluginManager.Instance[param.Id.ParamId];
            return ext != null ? ext.GetEditor(param) : null;
        }
    }
}
