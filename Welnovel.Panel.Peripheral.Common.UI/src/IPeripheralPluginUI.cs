/*
 * Contract a plugin implements to supply tab pages and column controls and to open an editor for
 * peripheral settings. The derived interface also asks for an element built for a given device.
 */
using System.Collections.Generic;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Peripheral.Common.UI
{
    public interface IPeripheralPluginUI : IPluginMetadata
    {
        IEnumerable<ITabControl> GetTabControls();

        IEnumerable<IColumnControl> GetColumnsControl();

        void ShowEditor(Common.IPeripheralSettings settings, IEnumerable<ITabControl> controls);
    }

    public interface IPeripheralPluginUISpecialControls : IPeripheralPluginUI, IPluginMetadata
    {
        System.Windows.UIElement GetUpControl(Common.IPeripheralDevice device);
    }
}
