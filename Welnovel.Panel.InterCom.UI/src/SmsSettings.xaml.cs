/*
 * WPF user control that serves as the settings-editor plugin for the channel with Id
 * SmsCommunicationChannel; each call to GetSettingsEditor creates a new editor control.
 */
using System.Windows.Controls;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.InterCom.UI
{
    /// <summary>
    /// Interaction logic for SmsSettings.xaml
    /// </summary>
    public partial class SmsSettings : ICommunicationChannelSettingsUi
    {
        public SmsSettings()
        {
            InitializeComponent();
        }

        string IPluginMetadata.Id
        {
            get { return "SmsCommunicationChannel"; }
        }

        public UserControl GetSettingsEditor()
        {
            return new SmsSettings();
        }
    }
}
