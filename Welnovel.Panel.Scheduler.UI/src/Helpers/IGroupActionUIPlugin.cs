/*
 * Contract for a group-action UI plugin: plugin metadata plus the tabs it contributes.
 */
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Scheduler.UI.Helpers
  {

  interface IGroupActionUIPlugin : IPluginMetadata
      {
      ITabControl[] GetTabs();
      }
  }
