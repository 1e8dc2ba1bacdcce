/*
 * Defines a binding that is two-way and writes back on every property change, two DataGrid column
 * types that carry an extra AutoFillBinding for IAutoFillColumn, and a per-plugin cache of column
 * controls. The cache builds a plugin's list on its first lookup through UiPluginHelper and hands
 * back the same list instance on later lookups.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Scheduler.UI.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class AutoFillBinding : Binding
    {
        public AutoFillBinding()
        {
            Mode = BindingMode.TwoWay;
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
        }
    }

    internal class DataGridAutoFillTemplateColumn : DataGridTemplateColumn, IAutoFillColumn
    {
        public BindingBase AutoFillBinding { get; set; }
    }

    internal class DataGridAutoFillTextColumn : DataGridTextColumn, IAutoFillColumn
    {
        public BindingBase AutoFillBinding { get; set; }
    }

    /// <summary>
    ///     A cache of the columns control of the given type.
    /// </summary>
    internal class ColumnControlsCache
    {
        private readonly ConcurrentDictionary<IPeripheralPlugin, List<IColumnControl>> _cache =
            new ConcurrentDictionary<IPeripheralPlugin, List<IColumnControl>>();

        public List<IColumnControl> this[IPeripheralPlugin key]
        {
            get
            {
                List<IColumnControl> result;
                if (_cache.TryGetValue(key, out result))
                    return result;
                // The empty list is stored before the plugin UI is asked for, so a plugin with no
                // UI also gets a cached empty list, and later lookups return it without querying
                // again.
                result = _cache[key] = new List<IColumnControl>();
                var plugin = UiPluginHelper.GetPluginUi(key);
                if (plugin == null)
                    return result;
                result.AddRange(plugin.GetColumnsControl());

                return result;
            }
        }
    }
}
