/*
 * Settings panel for the window-message provider. Its Settings dependency property, null by
 * default, holds the MessageProviderSettings the markup binds to. MessageProvider.Presenter fills
 * it in when it creates the control.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;

namespace Welnovel.AnalogTransmitter.DataProvider.Message
{
    public partial class SettingsControl : UserControl
    {
        // --- Dependency properties ---
        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register("Settings", typeof(MessageProviderSettings), typeof(SettingsControl), new PropertyMetadata(null));
        
        public MessageProviderSettings Settings
        {
            get { return (MessageProviderSettings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        // --- Ctor ---

        public SettingsControl()
        {
            InitializeComponent();
        }
    }
}
