/*
 * WPF user control that serves as the settings-editor plugin for the channel with Id
 * EmailCommunicationChannel; each call to GetSettingsEditor creates a new editor control.
 */
using System.Windows.Controls;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.InterCom.UI
{
    /// <summary>
    /// Interaction logic for EmailSettings.xaml
    /// </summary>
    public partial class EmailSettings : ICommunicationChannelSettingsUi
    {
        public EmailSettings()
        {
            InitializeComponent();
        }

        string IPluginMetadata.Id
        {
            get { return "EmailCommunicationChannel"; }
        }

        public UserControl GetSettingsEditor()
        {
            return new EmailSettings();
        }
    }
}
