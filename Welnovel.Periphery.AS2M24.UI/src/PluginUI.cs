/*
 * Plugin UI entry point for the AS2M24 device. The constructor registers resource managers for
 * enum display text and the control used for the SamplePreparationStage editor. GetTabControls
 * builds the default tab list and inserts a config tab at index 1, with config, tab-name and
 * hard-config bindings. It then appends calibration and service tabs, and adds an apply-to-all
 * command to the MethodEdit tab when one is present. ShowEditor later selects the settings' method
 * in that same kind of tab.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Controls.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M24.UI.Properties;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASService;
using Welnovel.Periphery.ASService.UI;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.PeripheryPlugin.Common.UI;
using PluginCommand = Welnovel.PeripheryPlugin.Common.UI.PluginCommand;
using Properties = Welnovel.PeripheryPlugin.Common.UI.Properties;

namespace Welnovel.Periphery.AS2M24.UI
{
    public class PluginUI : IPeripheralPluginUI, IPluginMetadata
    {
        /// <summary>
        /// One Binding instance shared by every config tab; its path is resolved against each tab's
        /// own DataContext.
        /// </summary>
        private static Binding _hardConfigBinding;

        public PluginUI()
        {
            Enums.AddResourceManager(AS2M24.Properties.Resources.ResourceManager);
            Enums.AddResourceManager(ASCommon.Properties.Resources.ResourceManager);
            Enums.AddResourceManager(PeripheryPlugin.Common.Properties.Resources.ResourceManager);
            MethodViewer.RegisterUIControl(typeof(SamplePreparationStage), () => new Welnovel.Periphery.AS2M.UI.SamplePreparation());
        }

        #region IPeripheralPluginUI
        
        public string Id {get { return "Welnovel.Periphery.AS2M24"; }}

        public static Binding HardConfigBinding
        {
            get { return _hardConfigBinding ?? (_hardConfigBinding = new Binding("PeripheralDevice.HardConfig")); }
        }

        public IEnumerable<ITabControl> GetTabControls()
        {
            // Copied into a List so that tabs can be inserted and added.
            var tabControls = new List<ITabControl>(ASControls.GetDefaultTabControls(false));
            var config = new AS24Config();
            config.ApplyConfigBindingEx(AS24Config.ConfigProperty);
            config.ApplyTabNameBinding(AS24Config.TabNameProperty);
            config.SetBinding(AS24Config.HardConfigProperty, HardConfigBinding);
            // Index 1 puts the config tab right after the first default tab. Insert throws if the
            // default list is empty.
            tabControls.Insert(1, config);
            tabControls.Add(new AS24Calibration());
            tabControls.Add(new ServiceUI(DagType.AS2M24));
            // Runs after all tabs are added. If none is a MethodEdit, AppendCommand returns
            // without setting ApplyToAll.
            AppendCommand(tabControls.FirstOrDefault(a => a is MethodEdit) as  MethodEdit);
            return tabControls;
        }
        
        public IEnumerable<IColumnControl> GetColumnsControl()
        {
            return ASControls.GetDefaultColumnControls(Id);
        }

        public void ShowEditor(IPeripheralSettings settings, IEnumerable<ITabControl> controls)
        {
            if (controls == null)
                return;
            // A direct cast, so settings of another type throw here. Null settings pass the cast
            // but throw at asSettings.Method when a MethodEdit tab exists.
            var asSettings = (AS24Settings)settings;
            var tabControl = controls.FirstOrDefault(a => a is MethodEdit) as MethodEdit;
            if (tabControl != null)
                tabControl.Select(asSettings.Method);
        }

        #endregion

        private void AppendCommand(MethodEdit methodEdit)
        {
            if (methodEdit == null)
                return;
            // The lambda passes the captured methodEdit rather than the command argument, so
            // ApplyToAllExecuted always acts on this tab. The can-execute delegate always returns
            // true.
            ApplyToAll = PluginCommand.CreatePluginCommand(a => ApplyToAllExecuted(methodEdit), a => true, "Method2AllSamplersIcon", "PanelOpenDisabledIcon", Resources.PluginUI_AppendCommand_Применить_режимы_ко_всем_дозаторам, Analytic31CommandType.File);
            methodEdit.ExtCommands.Add(ApplyToAll);
        }

        /// <summary>
        /// Holds only the command from the most recent GetTabControls call that found a MethodEdit.
        /// </summary>
        public IPluginCommand ApplyToAll { get; private set; }
        private void ApplyToAllExecuted(object param)
        {
            var edit = param as MethodEdit;
            if (edit == null)
                return;
            // Hands the tab's MethodStorage to the shared Plugin instance, which applies it to
            // every sampler.
            Plugin.Instance.ApplyToAll(edit.MethodStorage);
        }
    }
}
