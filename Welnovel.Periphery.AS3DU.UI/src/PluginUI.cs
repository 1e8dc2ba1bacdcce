/*
 * Wires the AS3DU peripheral into the panel's plugin UI. The constructor registers four resource
 * managers for enum display text and a control factory for a sample preparation stage. The other
 * methods build tab and column controls from shared defaults plus extra ones. When the editor
 * opens, the method editor tab is pointed at the method stored in the settings.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Periphery.AS3DU.UI
{
    public class PluginUI :
        Panel.Peripheral.Common.UI.IPeripheralPluginUI,
        Panel.Plugin.Common.IPluginMetadata
    {
        public PluginUI()
        {
            // Each shared resource manager is registered so enum values can be shown using strings
            // from that assembly.
            Controls.Common.Enums.AddResourceManager(Welnovel.Periphery.AS3D.Properties.Resources.ResourceManager);
            Controls.Common.Enums.AddResourceManager(Welnovel.Periphery.AS3DU.Properties.Resources.ResourceManager);
            Controls.Common.Enums.AddResourceManager(Welnovel.Periphery.ASCommon.Properties.Resources.ResourceManager);
            Controls.Common.Enums.AddResourceManager(Welnovel.PeripheryPlugin.Common.Properties.Resources.ResourceManager);

            // A factory is registered, not an instance, so each request gets a new
            // SamplePreparation control.
            PeripheryPlugin.Common.UI.MethodViewer.RegisterUIControl(
                typeof(Periphery.AS2M.SamplePreparationStage),
                () => new Periphery.AS2M.UI.SamplePreparation());
        }

        public string Id
        {
            get { return "Welnovel.Periphery.AS3DU"; }
        }

        public IEnumerable<Panel.Peripheral.Common.UI.ITabControl> GetTabControls()
        {
            // The collection initializer adds the AS3DU service tab after the default tabs.
            return new List<Panel.Peripheral.Common.UI.ITabControl>(
                PeripheryPlugin.Common.UI.ASControls.GetDefaultTabControls(true))
            {
                new Periphery.ASService.UI.ServiceUI(
                    Periphery.ASService.DagType.AS3DU)
            };
        }

        public IEnumerable<Panel.Peripheral.Common.UI.IColumnControl> GetColumnsControl()
        {
            // Column ids are prefixed with Id, so the evaporator column's id becomes
            // "Welnovel.Periphery.AS3DU_EvaporatorNumber".
            var cs = PeripheryPlugin.Common.UI.ASControls.GetDefaultColumnControls(Id).ToList();

            cs.Add(Welnovel.Periphery.AS3D.UI.PluginUI.GetVialNumber2ColumnControl(Id + "_VialNumber2"));

            cs.Add(
                PeripheryPlugin.Common.UI.ASColumnControls.GetIntColumnControl(
                    Welnovel.PeripheryPlugin.Common.UI.Properties.Resources.ColumnControls_EvaporatorNumber,
                    "EvaporatorNumber",
                    Id + "_EvaporatorNumber",
                    null));

            return cs;
        }

        public void ShowEditor(
            Panel.Peripheral.Common.IPeripheralSettings settings,
            IEnumerable<Panel.Peripheral.Common.UI.ITabControl> controls)
        {
            if (controls == null)
                return;

            // Throws InvalidCastException if the settings are not AS3DUSettings.
            var s = (AS3DUSettings)settings;

            // Only the first MethodEdit tab is used. If none is found, nothing is selected.
            var me = controls.FirstOrDefault(
                a => a is PeripheryPlugin.Common.UI.MethodEdit)
                as PeripheryPlugin.Common.UI.MethodEdit;

            if (me != null)
                me.Select(s.Method);
        }
    }
}
