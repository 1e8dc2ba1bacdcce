/*
 * Supplies the user interface for the AS3D peripheral plugin. The constructor registers three
 * resource managers and ties SamplePreparationStage to a factory for SamplePreparation controls in
 * MethodViewer. GetTabControls and GetColumnsControl take the default AS tabs and columns and
 * append AS3D-specific entries. ShowEditor opens the settings' method in the MethodEdit tab. The
 * column control for vial number 2 uses two lazily created static bindings, shared by every
 * control it builds.
 */
using Welnovel.Controls.Common;
using static Welnovel.Controls.Common.Enums;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.AS3D.Properties;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.ASService.UI;
using Welnovel.PeripheryPlugin.Common.UI;
using Welnovel.Periphery.ASCommon.Properties;
using Welnovel.PeripheryPlugin.Common.Properties;
using Welnovel.Periphery.AS3D.UI.Properties;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Welnovel.Periphery.AS3D.UI
{
    public class PluginUI : Panel.Peripheral.Common.UI.IPeripheralPluginUI, Panel.Plugin.Common.IPluginMetadata
    {
        public PluginUI()
        {
            AddResourceManager(AS3D.Properties.Resources.ResourceManager);
            AddResourceManager(ASCommon.Properties.Resources.ResourceManager);
            AddResourceManager(PeripheryPlugin.Common.Properties.Resources.ResourceManager);
            // The lambda is a factory, so each call builds a new SamplePreparation control.
            MethodViewer.RegisterUIControl(typeof(SamplePreparationStage), () => new SamplePreparation());
        }

        public string Id => "Welnovel.Periphery.AS3D";

        public IEnumerable<Panel.Peripheral.Common.UI.ITabControl> GetTabControls()
        {
            // The collection initializer adds the AS3D ServiceUI after all the default tabs, so it
            // comes last.
            return
                new List<Panel.Peripheral.Common.UI.ITabControl>(
                    ASControls.GetDefaultTabControls(true))
                {
                    new ServiceUI(DagType.AS3D)
                };
        }

        public IEnumerable<Panel.Peripheral.Common.UI.IColumnControl> GetColumnsControl()
        {
            // ToList gives a mutable list for the two extra columns. Their ids take the plugin Id
            // as a prefix, for example "Welnovel.Periphery.AS3D_VialNumber2".
            var res = ASControls.GetDefaultColumnControls(Id).ToList();
            res.Add(GetVialNumber2ColumnControl(Id + "_VialNumber2"));
            // nameof keeps the bound property name in step with AS3DSettings.EvaporatorNumber if
            // the property is renamed.
            res.Add(ASColumnControls.GetIntColumnControl(PeripheryPlugin.Common.UI.Properties.Resources.ColumnControls_EvaporatorNumber,
                nameof(AS3DSettings.EvaporatorNumber), Id + "_EvaporatorNumber"));
            return res;
        }

        public void ShowEditor(IPeripheralSettings settings, IEnumerable<Panel.Peripheral.Common.UI.ITabControl> controls)
        {
            // With no controls there is no MethodEdit to update. Returning here also skips the
            // cast, so a null controls never throws.
            if (controls == null)
            {
                return;
            }
            // The cast throws InvalidCastException if settings is not AS3DSettings.
            var peripheralSettings = (AS3DSettings)settings;
            // If no tab is a MethodEdit, me is null and the ?. call skips selection.
            var me = controls.FirstOrDefault(a => a is MethodEdit) as MethodEdit;
            me?.Select(peripheralSettings.Method);

        }
        /// <summary>
        /// Created on first access and then reused by every control that
        /// GetVialNumber2ColumnControl builds. The path is resolved against each control's
        /// DataContext.
        /// </summary>
        private static Binding _vialNumber2Binding;
        public static Binding VialNumber2Binding => _vialNumber2Binding ?? (_vialNumber2Binding = new Binding("PeripheralSettings.VialNumber2"));

        private static Binding _maxVialNumberBinding;
        public static Binding MaxVialNumberBinding => _maxVialNumberBinding ?? (_maxVialNumberBinding = new Binding("PeripheralSettings.Device.Config.MaxVialNumber"));

        public static Panel.Peripheral.Common.UI.IColumnControl GetVialNumber2ColumnControl(string id)
        {
            var cc = new DefaultColumnControl
            {
                Name = Properties.Resources.PluginUI_GetVialNumber2ColumnControl_Виала_2, Id = id
            };
            // Read-only display of vial number 2. The editable text box is set up below.
            var dataControl = new IntTextBlock();
            dataControl.SetBinding(FormatedTextBlock<int>.ValueProperty, VialNumber2Binding);
            cc.Control = dataControl;
            // The variable named binding holds the editing text box. Its minimum is fixed at 1,
            // and its maximum follows the device's MaxVialNumber through the second binding.
            var binding = new IntTextBox { Min = 1 };
            binding.SetBinding(DigitTextBox<int>.ValueProperty, VialNumber2Binding);
            binding.SetBinding(DigitTextBox<int>.MaxProperty, MaxVialNumberBinding);
            cc.EditingControl = binding;
            return cc;

        }

    }

}
