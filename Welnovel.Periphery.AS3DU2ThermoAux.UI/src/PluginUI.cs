/*
 * PluginUI supplies the UI parts of the plugin. It builds the tab list from the shared defaults
 * plus this plugin's configuration tab, and it builds the column list from the shared defaults
 * plus three extra columns. ShowEditor then selects the settings' method in whichever MethodEdit
 * tab it finds. The constructor registers resource managers with Enums each time an instance is
 * created.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Controls.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.AS3DU2.UI;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common.UI;
using Welnovel.PeripheryPlugin.Common.UI.Properties;
using CommonResources = Welnovel.PeripheryPlugin.Common.Properties.Resources;

namespace Welnovel.Periphery.AS3DU2ThermoAux.UI
{
    public class PluginUI : IPeripheralPluginUI, IPluginMetadata
    {
        public PluginUI()
        {
            // Five managers are registered: the AS3D, AS3DU2, AS3DU2ThermoAux, ASCommon and shared
            // common resources.
            Enums.AddResourceManager(AS3D.Properties.Resources.ResourceManager);
            Enums.AddResourceManager(Periphery.AS3DU2.Properties.Resources.ResourceManager);
            Enums.AddResourceManager(AS3DU2ThermoAux.Properties.Resources.ResourceManager);
            Enums.AddResourceManager(ASCommon.Properties.Resources.ResourceManager);
            Enums.AddResourceManager(CommonResources.ResourceManager);
        }

        #region IPluginMetadata members

        public string Id
        {
            get { return "Welnovel.Periphery.AS3DU2ThermoAux"; }
        }

        #endregion

        #region IPeripheralPluginUI members

        public IEnumerable<ITabControl> GetTabControls()
        {
            // ToList copies the default tabs into a mutable list, so the configuration tab can be
            // appended last.
            var controls = ASControls.GetDefaultTabControls(false).ToList();

            var asControl = new AS3DUConfigEdit();
            // The shared ConfigBinding feeds the control's Config, and ApplyTabNameBinding sets
            // its TabName.
            asControl.SetBinding(AS3DUConfigEdit.ConfigProperty, ASControls.ConfigBinding);
            ASControls.ApplyTabNameBinding(asControl, AS3DUConfigEdit.TabNameProperty);
            controls.Add(asControl);

            return controls;
        }

        public IEnumerable<IColumnControl> GetColumnsControl()
        {
            // Column keys are prefixed with the plugin Id, e.g.
            // "Welnovel.Periphery.AS3DU2ThermoAux_IncubationTime".
            var columns = ASControls.GetDefaultColumnControls(Id).ToList();
            // IncubationTime is a double column whose values pass through
            // SecToMinConverter.Instance.
            columns.Add(ASColumnControls.GetDoubleColumnControl(
                Resources.ColumnControls_IncubationTime,
                "IncubationTime",
                Id + "_IncubationTime",
                SecToMinConverter.Instance));
            // The header text comes from the ASHS resources. This column and the next one are int
            // columns with no converter.
            columns.Add(ASColumnControls.GetIntColumnControl(
                ASHS.Properties.Resources.IncubatorPosition,
                "IncubatorNumber",
                Id + "_IncubatorNumber",
                null));
            columns.Add(ASColumnControls.GetIntColumnControl(
                Resources.ColumnControls_EvaporatorNumber,
                "EvaporatorNumber",
                Id + "_EvaporatorNumber",
                null));
            return columns;
        }

        public void ShowEditor(IPeripheralSettings settings, IEnumerable<ITabControl> controls)
        {
            // If controls is null, the method returns before the cast, so settings go unchecked in
            // that case.
            if (controls == null) return;
            // The direct cast throws InvalidCastException if settings is any other
            // IPeripheralSettings type.
            AS3DUSettings asuSettings = (AS3DUSettings)settings;
            // Only the first MethodEdit is used. If there is none, no method is selected.
            MethodEdit methodControl = controls.FirstOrDefault(a => a is MethodEdit) as MethodEdit;
            if (methodControl != null)
                methodControl.Select(asuSettings.Method);
        }

        #endregion
    }
}
