using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.InterCom;
using Welnovel.Panel.InterCom.UI;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.MsdSetup
{
    class ChannelContentConverter : ConverterBase<ChannelContentConverter>
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var channel = value as ICommunicationChannel;
            if (channel == null)
            {
                return null;
            }

            // The editor is looked up by channel id. A channel with no registered settings UI, or
            // whose UI gives no editor, shows no content.
            var settingsUi = CommunicationChannelSettingsUiPluginManager.Instance[channel.Id];
            var editor = (settingsUi == null ? null : settingsUi.GetSettingsEditor());
            if (editor == null)
            {
                return null;
            }

            // The editor binds directly to the settings object returned by the channel, so edits
            // made in it go to that object.
            editor.DataContext = channel.GetSettings();

            return editor;
        }
    }
}
