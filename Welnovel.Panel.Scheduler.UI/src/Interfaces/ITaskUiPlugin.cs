/*
 * Contract for task UI plugins loaded by TaskUiPluginManager: metadata, one FrameworkElement to
 * display, and extra tabs.
 */
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.UI;
using System.Windows;

namespace Welnovel.Panel.Scheduler.UI.Interfaces
  {
  public interface ITaskUiPlugin : IPluginMetadata
    {
    FrameworkElement GetControl();

    ITabControl[] GetTabs();

    }
  }
