/*
 * Provides the tab for editing a PalConfig. The host sets Config and TabName through dependency
 * properties, which PluginUI binds when it builds the tab. Choosing an injection method in the
 * drop-down opens a modal editor for that method's parameters. Each editor window gets this
 * control's DataContext, so it edits the same object the tab is bound to.
 */
namespace Welnovel.Periphery.Pal.UI
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Welnovel.Panel.Peripheral.Common.UI;
    using Welnovel.PeripheryPlugin.Common.UI;

    /// <summary>
    /// Interaction logic for PalConfigEdit.xaml
    /// </summary>
    public partial class PalConfigEdit : UserControl, ITabControl
    {
        /// <summary>
        /// Defaults to null until a binding or caller sets it; there is no change callback, so
        /// setting it runs no code here.
        /// </summary>
        public static readonly DependencyProperty ConfigProperty = DependencyProperty.Register(
            "Config",
            typeof(PalConfig),
            typeof(PalConfigEdit),
            new PropertyMetadata(null));

        public static readonly DependencyProperty TabNameProperty = DependencyProperty.Register(
            "TabName",
            typeof(string),
            typeof(PalConfigEdit),
            new PropertyMetadata(null));

        public PalConfigEdit()
        {
            this.InitializeComponent();
        }

        public PalConfig Config
        {
            get
            {
                return (PalConfig)this.GetValue(ConfigProperty);
            }

            set
            {
                this.SetValue(ConfigProperty, value);
            }
        }

        public string TabName
        {
            get
            {
                return (string)this.GetValue(TabNameProperty);
            }
            set
            {
                this.SetValue(TabNameProperty, value);
            }
        }

        /// <summary>
        /// Fixed at Always (the framework's VisibilityType has no InJobStart); this control never reports any other visibility type.
        /// </summary>
        public VisibilityType VisibilityType
        {
            get
            {
                return VisibilityType.Always;
            }
        }

        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                // A new empty list is returned on each call, so the tab contributes no commands.
                var cmds = new List<PluginCommand>();
                return cmds;
            }
        }

        public bool IsChecked { get; set; }

        private void InjectionModeChanged(string mode)
        {
            // Matching is exact and case-sensitive on the selected value's text; any other value,
            // such as "liquid", opens no window.
            if (object.Equals(mode, "Liquid"))
            {
                var w = new Window();
                w.Content = new LiquidInjectionMethodEdit() { DataContext = this.DataContext };
                w.Width = 550;
                w.Title = "Liquid method parameters";
                // ShowDialog blocks until the window closes, so the drop-down handler returns only
                // afterwards.
                w.ShowDialog();
            }
            else if (object.Equals(mode, "Headspace"))
            {
                var w = new Window();
                w.Content = new HeadspaceInjectionMethodEdit() { DataContext = this.DataContext };
                w.Width = 550;
                w.Title = "Headspace method parameters";
                w.ShowDialog();
            }
            else if (object.Equals(mode, "SPME"))
            {
                var w = new Window();
                w.Content = new SPMEInjectionMethodEdit() { DataContext = this.DataContext };
                w.Width = 550;
                w.Title = "SPME method parameters";
                w.ShowDialog();
            }
        }

        private void InjectionMethods_DropDownClosed(object sender, System.EventArgs e)
        {
            Selector cbx = sender as Selector;
            // Closing the drop-down with nothing selected leaves SelectedValue null and skips the
            // dialog. Because this runs on close rather than on selection change, closing it again
            // on the same value reopens the editor.
            if (cbx.SelectedValue != null)
            {
                this.InjectionModeChanged(cbx.SelectedValue.ToString());
            }
        }

        /// <summary>
        /// This explicit implementation forwards the control's own UIElement Visibility to callers
        /// that use ITabControl.
        /// </summary>
        Visibility ITabControl.Visibility
        {
            get
            {
                return this.Visibility;
            }
        }
    }
}
