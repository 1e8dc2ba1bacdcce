/*
 * Serves as the plugin's UI entry point for the AS2M18 peripheral. The constructor registers three
 * resource managers with Enums, and Id returns a fixed identifier. GetTabControls returns the
 * shared default tabs plus a ServiceUI for DagType.As2M18, and GetColumnsControl returns the
 * default columns for that Id. ShowEditor passes the settings' Method to a MethodEdit tab.
 */
using System.Collections.Generic;
using Welnovel.Controls.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using System.Linq;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.ASService.UI;
using Welnovel.PeripheryPlugin.Common.UI;

namespace Welnovel.Periphery.AS2M18.UI
{
    /// <summary>
    /// 外围插件界面入口
    /// </summary>
    public class PluginUI : IPeripheralPluginUI, IPluginMetadata
    {
        /// <summary>
        /// 插件界面入口构造方法
        /// </summary>
        public PluginUI()
        {
            // These calls run on every construction, covering this assembly and the two shared
            // libraries.
            Enums.AddResourceManager(Properties.Resources.ResourceManager);
            Enums.AddResourceManager(ASCommon.Properties.Resources.ResourceManager);
            Enums.AddResourceManager(PeripheryPlugin.Common.Properties.Resources.ResourceManager);
        }

        /// <inheritdoc />
        public string Id
        {
            get { return "Welnovel.Periphery.AS2M18"; }
        }

        /// <inheritdoc />
        public IEnumerable<ITabControl> GetTabControls()
        {
            // The default tabs are copied into a new list, so the ServiceUI tab comes after them.
            var list = new List<ITabControl>(ASControls.GetDefaultTabControls(true))
            {
                new ServiceUI(DagType.As2M18)
            };
            return list;
        }

        /// <inheritdoc />
        public IEnumerable<IColumnControl> GetColumnsControl()
        {
            return ASControls.GetDefaultColumnControls(Id);
        }

        /// <inheritdoc />
        public void ShowEditor(IPeripheralSettings settings, IEnumerable<ITabControl> controls)
        {
            // With null controls the method returns before casting settings.
            if (controls == null)
                return;
            // A direct cast throws InvalidCastException when settings is not AS18Settings.
            var examSettings = (AS18Settings)settings;
            // Only the first MethodEdit is used; with none, nothing is selected.
            var control = controls.FirstOrDefault(a => a is MethodEdit) as MethodEdit;
            if (control != null)
                control.Select(examSettings.Method);
        }
    }
}
