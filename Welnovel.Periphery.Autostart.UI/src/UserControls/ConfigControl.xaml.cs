/*
 * WPF user control used as a tab that is always visible, carrying a bindable IsChecked flag that
 * defaults to false; its layout comes from the XAML loaded by InitializeComponent.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.Periphery.Autostart.UI.UserControls
{
    /// <summary>
    /// Interaction logic for ConfigControl.xaml
    /// </summary>
    public partial class ConfigControl : UserControl, ITabControl
    {
        /// <summary>
        /// Registering IsChecked as a dependency property lets XAML bindings and styles set it; the
        /// CLR property below only reads and writes this store.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(ConfigControl), new PropertyMetadata(false));

        public ConfigControl()
        {
            InitializeComponent();
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public string TabName
        {
            get { return "Конфигурация"; }
        }

        public VisibilityType VisibilityType
        {
            get { return VisibilityType.Always; }
        }

        public IEnumerable<IPluginCommand> Commands
        {
            get { return null; }
        }

        /// <summary>
        /// Explicit implementation satisfies the interface by forwarding to the UserControl's own
        /// Visibility.
        /// </summary>
        Visibility ITabControl.Visibility
        {
            get { return base.Visibility; }
        }
    }
}
