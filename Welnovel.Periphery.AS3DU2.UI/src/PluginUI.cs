/*
 * Connects this peripheral to the host UI. Construction registers enum resource managers and a
 * sample preparation editor, and the host then asks for tab pages, grid columns and for an editor
 * to be opened. Tabs and columns start from the shared AS defaults and gain device-specific
 * entries, while ShowEditor points the method tab at the method held in the settings.
 */
using Welnovel.Controls.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Periphery.AS3D.UI;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M.UI;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.ASService.UI;
using Welnovel.PeripheryPlugin.Common.UI;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;
using System.Collections.Generic;
using System.Linq;
using AS3DURes = Welnovel.Periphery.AS3D.Properties.Resources;
using ASCommonRes = Welnovel.Periphery.ASCommon.Properties.Resources;
using CommonRes = Welnovel.PeripheryPlugin.Common.Properties.Resources;
using CommonUIRes = Welnovel.PeripheryPlugin.Common.UI.Properties.Resources;

namespace Welnovel.Periphery.AS3DU2.UI
{
    public class PluginUI : IPeripheralPluginUI, IPluginMetadata
    {
        public PluginUI()
        {
            // Hands the three resource sets to Enums before any tab or column is built.
            Enums.AddResourceManager(AS3DURes.ResourceManager);
            Enums.AddResourceManager(ASCommonRes.ResourceManager);
            Enums.AddResourceManager(CommonRes.ResourceManager);

            // Maps the stage type to a factory that creates a new SamplePreparation control each
            // time it is invoked.
            MethodViewer.RegisterUIControl(typeof(SamplePreparationStage), () => new SamplePreparation());
        }

        public string Id => "Welnovel.Periphery.AS3DU2";

        public IEnumerable<ITabControl> GetTabControls()
        {
            AS3DUConfigEdit configEdit = new AS3DUConfigEdit();
            configEdit.SetBinding(AS3DUConfigEdit.ConfigProperty, ASControls.ConfigBinding);
            ASControls.ApplyTabNameBinding(configEdit, AS3DUConfigEdit.TabNameProperty);
            List<ITabControl> tabs = ASControls.GetDefaultTabControls(false).ToList();
            // Index 1 puts the configuration editor second, after the first default tab, so the
            // default list must hold at least one tab or Insert throws.
            tabs.Insert(1, configEdit);
            tabs.Add(new ServiceUI(DagType.PowerOn));
            return tabs;
        }

        public IEnumerable<IColumnControl> GetColumnsControl()
        {
            List<IColumnControl> controls = ASControls.GetDefaultColumnControls(Id).ToList();
            controls.Add(AS3D.UI.PluginUI.GetVialNumber2ColumnControl(this.Id + "_VialNumber2"));
            controls.Add(ASColumnControls.GetIntColumnControl(
                CommonUIRes.ColumnControls_EvaporatorNumber,
                nameof(AS3DUSettings.EvaporatorNumber),
                Id + "_EvaporatorNumber",
                null));
            return controls;
        }

        public void ShowEditor(IPeripheralSettings settings, IEnumerable<ITabControl> controls)
        {
            if (controls is null)
            {
                return;
            }

            // Throws InvalidCastException if the host passes settings of another plugin type.
            AS3DUSettings s = (AS3DUSettings)settings;
            // Only a MethodEdit tab is acted on, and every other tab is left as it is.
            if (controls.FirstOrDefault(a => a is MethodEdit) is MethodEdit me)
            {
                me.Select(((ASSettingsBase<AS3DUMethod, AS3DU.AS3DUSamplePreparation, AS3DU.AS3DUConfig>)s).Method);
            }
        }
    }
}
