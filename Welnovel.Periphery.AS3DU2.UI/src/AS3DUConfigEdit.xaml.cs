/*
 * A WPF user control used as a settings tab, exposing the edited configuration and the tab caption
 * as dependency properties so both can be data-bound, and answering the tab interface with fixed
 * values.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Periphery.AS3DU2.UI
{
    public partial class AS3DUConfigEdit : UserControl, Panel.Peripheral.Common.UI.ITabControl
    {
        public static readonly DependencyProperty ConfigProperty = DependencyProperty.Register(
   nameof(Config), typeof(AS3DUConfig), typeof(AS3DUConfigEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty TabNameProperty = DependencyProperty.Register(
            nameof(TabName), typeof(string), typeof(AS3DUConfigEdit), new PropertyMetadata(null));

        public AS3DUConfigEdit()
        {
            InitializeComponent();
        }

        public AS3DUConfig Config
        {
            get => (AS3DUConfig)GetValue(ConfigProperty);
            set => SetValue(ConfigProperty, value);
        }

        /// <summary>
        /// Explicit interface member that forwards to the element's own WPF Visibility, so the host
        /// reads whatever the control currently shows.
        /// </summary>
        Visibility Panel.Peripheral.Common.UI.ITabControl.Visibility => Visibility;

        public string TabName
        {
            get => (string)GetValue(TabNameProperty);
            set => SetValue(TabNameProperty, value);
        }

        public Panel.Peripheral.Common.UI.VisibilityType VisibilityType => default;

        /// <summary>
        /// No commands are offered, and callers get null rather than an empty sequence.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Panel.Peripheral.Common.UI.IPluginCommand> Commands => null;

        public bool IsChecked { get; set; }
    }
}
