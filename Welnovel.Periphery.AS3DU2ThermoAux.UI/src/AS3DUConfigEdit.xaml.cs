/*
 * A WPF user control that serves as the configuration tab for this plugin. It exposes Config and
 * TabName as dependency properties so that PluginUI can bind them, and it implements ITabControl
 * so that it can sit among the default tabs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.Periphery.AS3DU2ThermoAux.UI
{
    public partial class AS3DUConfigEdit : UserControl, ITabControl
    {
        /// <summary>
        /// Both properties default to null until PluginUI binds Config through
        /// ASControls.ConfigBinding and TabName through ApplyTabNameBinding.
        /// </summary>
        public static readonly DependencyProperty ConfigProperty = DependencyProperty.Register("Config", typeof(AS3DUConfig), typeof(AS3DUConfigEdit), new PropertyMetadata(null));
        public static readonly DependencyProperty TabNameProperty = DependencyProperty.Register("TabName", typeof(string), typeof(AS3DUConfigEdit), new PropertyMetadata(null));

        public AS3DUConfigEdit()
        {
            InitializeComponent();
        }

        public AS3DUConfig Config
        {
            get { return (AS3DUConfig)GetValue(ConfigProperty); }
            set { SetValue(ConfigProperty, value); }
        }

        public string TabName
        {
            get { return (string)GetValue(TabNameProperty); }
            set { SetValue(TabNameProperty, value); }
        }

        #region ITabControl members

        /// <summary>
        /// This explicit implementation passes on the control's own WPF Visibility, so hiding the
        /// element also changes what ITabControl reports.
        /// </summary>
        Visibility ITabControl.Visibility
        {
            get { return Visibility; }
        }

        /// <summary>
        /// The configuration tab is shown always, as the other samplers' configuration tabs are.
        /// </summary>
        public VisibilityType VisibilityType
        {
            get { return VisibilityType.Always; }
        }

        /// <summary>
        /// This returns null rather than an empty sequence, so the tab contributes no commands.
        /// </summary>
        public IEnumerable<IPluginCommand> Commands { get { return null; } }

        /// <summary>
        /// IsChecked is a plain auto-property with no change notification.
        /// </summary>
        public bool IsChecked { get; set; }

        #endregion
    }
}
