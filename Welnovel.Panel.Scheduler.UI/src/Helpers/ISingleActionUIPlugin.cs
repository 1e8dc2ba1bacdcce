/*
 * Contract for a single-action UI plugin: metadata plus contributed tabs;
 * SingleActionUIPluginManager loads these.
 */
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Scheduler.UI.Helpers
  {
  interface ISingleActionUIPlugin : IPluginMetadata
    {
    ITabControl[] GetTabs();
    }
  }
