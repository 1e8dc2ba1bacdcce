using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.LAS2.UI.Controls;
using Welnovel.Periphery.LAS2.UI.ColumnControl;

namespace Welnovel.Periphery.LAS2.UI
{
    /// <summary>
    /// Provide some basic information and 
    /// create the List of TabControls
    /// </summary>
    public class PluginUI : IPeripheralPluginUI, IPluginMetadata
    {
        /// <summary>
        /// Tabs are created once here, so every call to GetTabControls hands back the same
        /// instances.
        /// </summary>
        private readonly IList<ITabControl> _controls = new List<ITabControl>();

        /// <summary>
        /// Constructor which initializes the 6 Tabcontrols
        /// </summary>
        public PluginUI()
        {
            // The order of the Add calls sets the order the tabs are returned in.
            _controls.Add(new Mode());
            _controls.Add(new Configuration());
            _controls.Add(new Calibration());
            _controls.Add(new Service());
            _controls.Add(new ProgramMode());
            _controls.Add(new Initialization());
        }

        /// <summary>
        /// ID of the Plugin
        /// </summary>
        public string Id
        {
            // The column Id is built from this value, so changing it also changes the column Id.
            get { return "Welnovel.Periphery.LAS"; }
        }

        /// <summary>
        /// Get the List of TabControls
        /// </summary>
        /// <returns>IEnumerable<ITabControl></returns>
        public IEnumerable<ITabControl> GetTabControls()
        {        
            return _controls;
        }

        /// <summary>
        /// Returns a List of every available ColumnControl
        /// </summary>
        public IEnumerable<IColumnControl> GetColumnsControl()
        {

            // Each enumeration builds a new column control with new view and editing controls.
            yield return new ColumnControl.ColumnControl()
            {
                Control = new ModeColumnViewControl(),
                EditingControl = new MethodColumnControl(),
                Name = Properties.Resources.SamplerMode,
                Id = Id + "_Method"
            };

        }

        /// <summary>
        /// Shows the editor for METHODs.
        /// The settings are cast to LASSettings; if a Mode tab is among the controls,
        /// the method of the device is selected in it and the tab is checked.
        /// </summary>
        public void ShowEditor(IPeripheralSettings settings, IEnumerable<ITabControl> controls)
        {
            // ShowEditor does nothing unless the settings are LASSettings and a Mode tab is among
            // the controls.
            if (controls == null)
                return;

            var oLas = settings as LASSettings;
            if (oLas == null)
                return;

            var mode = controls.OfType<Mode>().FirstOrDefault();
            if (mode == null)
                return;

            // When the device is not a LASDevice the selection is left as it was, but the Mode tab
            // is still checked.
            var device = oLas.Device as LASDevice;
            if (device != null)
            {
                mode.SelectedModeId = device.LasModel.Mode.MethodId;
            }
            mode.IsChecked = true;
        }
    }
}
