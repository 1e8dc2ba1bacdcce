namespace Welnovel.Periphery.Pal.UI
{
    using System.Collections.Generic;
    using System.Windows.Data;
    using Welnovel.Controls.Common;
    using Welnovel.Panel.Peripheral.Common;
    using Welnovel.Panel.Peripheral.Common.UI;
    using Welnovel.Panel.Plugin.Common;
    using Welnovel.PeripheryPlugin.Common.UI;
    using Properties;

    /// <summary>
    /// peripheral plugin UI entry point
    /// </summary>
    public class PluginUI : IPeripheralPluginUI
    {

        /// <summary>
        /// initializes a new instance of the <see cref="PluginUI" /> class.
        /// </summary>
        public PluginUI()
        {
            // Registers resource managers so Enums can look up display text from this assembly and
            // the two shared assemblies.
            Enums.AddResourceManager(Resources.ResourceManager);
            Enums.AddResourceManager(ASCommon.Properties.Resources.ResourceManager);
            Enums.AddResourceManager(PeripheryPlugin.Common.Properties.Resources.ResourceManager);
        }

        /// <summary>
        /// Gets the id used to uniquely identify the plugins.
        /// </summary>
        public string Id
        {
            get { return "Welnovel.Periphery.Pal"; }
        }

        /// <summary>
        /// Plugin is never assigned in this class.
        /// </summary>
        private PalRtc.Plugin Plugin { get; set; }

        private PalConfigEdit ConfigEdit { get; set; }

        /// <summary>
        /// get the Column controls that should be shown.
        /// </summary>
        public IEnumerable<IColumnControl> GetColumnsControl()
        {
            return ASControls.GetDefaultColumnControls(Id);
        }

        /// <summary>
        /// get all tab controls that are usable from this plugin.
        /// </summary>
        public IEnumerable<ITabControl> GetTabControls()
        {
            var controls = new List<ITabControl>();

            // Each call builds a fresh editor and replaces the stored one, so earlier instances
            // stop being tracked.
            ConfigEdit = new PalConfigEdit();
            // Binds Config to the host's shared configuration source rather than assigning a value
            // directly.
            BindingOperations.SetBinding(ConfigEdit, PalConfigEdit.ConfigProperty, ASControls.ConfigBinding);
            ASControls.ApplyTabNameBinding(ConfigEdit, PalConfigEdit.TabNameProperty);

            // Inserted at index 0 so the configuration tab is first in the list.
            controls.Insert(0, ConfigEdit);

            return controls;
        }

        public void ShowEditor(IPeripheralSettings settings, IEnumerable<ITabControl> controls)
        {
        }
    }
}
