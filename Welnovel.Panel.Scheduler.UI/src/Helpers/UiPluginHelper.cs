/*
 * Extension that looks up a peripheral plugin's UI in PeripheralPluginUIManager by the plugin's
 * Id; a null plugin gives null without any lookup.
 */
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.Panel.Scheduler.UI.Helpers
{
  static class UiPluginHelper
  {
    public static IPeripheralPluginUI GetPluginUi(this IPeripheralPlugin plugin)
    {
              return plugin != null ? PeripheralPluginUIManager.Instance[plugin.Id] : null;
    }
  }
}
