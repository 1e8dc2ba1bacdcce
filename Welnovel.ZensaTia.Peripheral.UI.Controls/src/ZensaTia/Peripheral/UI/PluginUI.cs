/*
 * Gives the host this plugin's UI: the Id comes from Plugin.ID, and it hands out the tab controls
 * and a single column control.
 */
using System.Collections.Generic;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using ZensaTia.Peripheral.UI.Controls;

namespace ZensaTia.Peripheral.UI
{
    public class PluginUI : IPeripheralPluginUI, IPluginMetadata
    {
        public string Id
        {
            get { return Plugin.ID; }
        }

        /// <summary>
        /// An iterator, so each enumeration creates new control instances, in this order: mode,
        /// config, solvent waste, calibration, command.
        /// </summary>
        public IEnumerable<ITabControl> GetTabControls()
        {
            yield return new ModeControl();
            yield return new ConfigControl();
            yield return new SolventWasteControl();
            yield return new CalibrationControl();
            yield return new CommandControl();
        }

        public IEnumerable<IColumnControl> GetColumnsControl()
        {
            // A single column whose view is ModeSelectorViewControl and whose editor is
            // ModeSelectorControl, keyed by a fixed GUID string.
            yield return new ColumnControl
            {
                Name = Properties.Resources.PluginUI_GetColumnsControl_SamplerMode,
                Control = new ModeSelectorViewControl(),
                EditingControl = new ModeSelectorControl(),
                Id = "{864E81E7-3356-4CD9-9020-275352241832}"
            };
        }

        public void ShowEditor(IPeripheralSettings settings, IEnumerable<ITabControl> controls)
        {
        }
    }
}
