/*
 * Exposes the autostart peripheral's UI to the panel under a fixed identifier, contributing no
 * tabs and exactly one work-mode column.
 */
using System.Collections.Generic;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.Autostart.UI.UserControls;

namespace Welnovel.Periphery.Autostart.UI
{
    public class PluginUi : IPeripheralPluginUI, IPluginMetadata
    {
        public string Id
        {
            get { return "Welnovel.Periphery.Autostart"; }
        }

        /// <summary>
        /// yield break yields an empty sequence rather than null, so callers that enumerate it
        /// simply get zero tabs.
        /// </summary>
        public IEnumerable<ITabControl> GetTabControls()
        {
            yield break;
        }

        public IEnumerable<IColumnControl> GetColumnsControl()
        {
            yield return new WorkModeColumn();
        }

        public void ShowEditor(IPeripheralSettings settings, IEnumerable<ITabControl> controls)
        {
        }
    }
}
