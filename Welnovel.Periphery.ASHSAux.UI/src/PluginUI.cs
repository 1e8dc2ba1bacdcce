/*
 * Supplies the editor tabs, table columns, editor-opening hook and timeline control for the
 * Welnovel.Periphery.ASHSAux peripheral plugin. The tab and column lists start from the shared
 * ASControls defaults and add headspace-specific entries. The config tab is bound through
 * ASControls.ConfigBinding. ShowEditor looks through the given tabs for a MethodEdit and selects
 * the method from the HSSettings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Welnovel.Controls.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.ASHS.UI;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.ASService.UI;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.PeripheryPlugin.Common.UI;

namespace Welnovel.Periphery.ASHSAux.UI
{
    public class PluginUI : IPeripheralPluginUISpecialControls
    {        
        public PluginUI()
        {
            // Registers these three resource managers with Enums each time a PluginUI is
            // constructed.
            Enums.AddResourceManager(Welnovel.Periphery.ASHS.Properties.Resources.ResourceManager);
            Enums.AddResourceManager(Welnovel.Periphery.ASCommon.Properties.Resources.ResourceManager);
            Enums.AddResourceManager(Welnovel.PeripheryPlugin.Common.Properties.Resources.ResourceManager);
        }

        public string Id => "Welnovel.Periphery.ASHSAux";

        public IEnumerable<ITabControl> GetTabControls()
        {
            // Copies the shared default tabs into a list so the extra tabs can be inserted and
            // appended.
            List<ITabControl> controls = new (ASControls.GetDefaultTabControls(false));

            var hsConfigEditForStart = new HSConfigEdit() { IsHardwareStartConfigurable = false };
            BindingOperations.SetBinding(hsConfigEditForStart, HSConfigEdit.ConfigProperty, ASControls.ConfigBinding);
            ASControls.ApplyTabNameBinding(hsConfigEditForStart, HSConfigEdit.TabNameProperty);

            // Index 1 makes the start-config tab second, and Insert throws if the defaults come
            // back empty.
            controls.Insert(1, hsConfigEditForStart);

            // Added after all other tabs, so the service tab is always last.
            controls.Add(new ServiceUI(DagType.ASHS));

            return controls;
        }

        public IEnumerable<IColumnControl> GetColumnsControl()
        {
            // The shared default columns come first, then the three extra columns below.
            foreach (var c in ASControls.GetDefaultColumnControls(Id))
            {
                yield return c;
            }

            // Each key is prefixed with Id, e.g. "Welnovel.Periphery.ASHSAux_IncubationTime", so
            // it differs from the keys of other plugins.
            yield return ASColumnControls.GetDoubleColumnControl(Welnovel.PeripheryPlugin.Common.UI.Properties.Resources.ColumnControls_IncubationTime, "IncubationTime", Id + "_IncubationTime", SecToMinConverter.Instance);
            yield return ASColumnControls.GetDoubleColumnControl(Welnovel.PeripheryPlugin.Common.UI.Properties.Resources.ColumnControls_UserDelay, "UserDelay", Id + "_UserDelay", SecToMinConverter.Instance);
            yield return ASColumnControls.GetIntColumnControl(Welnovel.PeripheryPlugin.Common.UI.Properties.Resources.ColumnControls_EvaporatorNumber, "EvaporatorNumber", Id + "_EvaporatorNumber", null);
        }
     
        public void ShowEditor(IPeripheralSettings settings, IEnumerable<ITabControl> controls)
        { 
            if(controls is null)
            {
                return;
            }

            // Throws InvalidCastException for non-HSSettings; a null settings passes the cast and
            // only fails at s.Method if a MethodEdit is found.
            var s = (HSSettings)settings;

            //Method
            if (controls.FirstOrDefault(a => (a is MethodEdit)) is MethodEdit methodEdit)
            {
                // Only the first MethodEdit is used, and nothing happens when there is none.
                methodEdit.Select(s.Method);
            }
        }

        public System.Windows.UIElement GetUpControl(IPeripheralDevice device)
        {
            // The same vial timeline as the headspace sampler's, as HSAuxDevice is an HSDevice.
            return new HSTimeLine { HSDevice = device as HSDevice };
        }
    }
}
