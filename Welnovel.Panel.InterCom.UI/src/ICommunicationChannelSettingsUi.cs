/*
 * Contract for plugins that supply a settings editor control, identified by the inherited plugin
 * metadata.
 */
using System.Windows.Controls;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.InterCom.UI
{
    public interface ICommunicationChannelSettingsUi : IPluginMetadata
    {
        UserControl GetSettingsEditor();
    }
}
