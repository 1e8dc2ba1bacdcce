using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Panel.Diagnostics.UI.Plugins
{
    /// <summary>
    /// Даёт контрол плагина <see cref="IDiagnosticUIPlugin"/> для параметра диагностики (по его Id);
    /// null, если плагина для параметра нет.
    /// </summary>
    internal class DiagnosticUIPluginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = value as DiagnosticParam;
            var plugin = param == null ? null : DiagnosticUiPluginManager.GetPlugin(param.Id);
            return plugin == null ? null : plugin.GetControl();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
