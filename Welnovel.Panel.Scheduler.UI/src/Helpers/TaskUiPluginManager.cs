using System;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Scheduler.UI.Helpers
  {
  /// <summary>
  /// Loads task UI plugins from assemblies whose file name contains "Welnovel", ignoring case;
  /// errors and debug output go to the events log.
  /// </summary>
  class TaskUiPluginManager : PluginManager<Interfaces.ITaskUiPlugin>
    {
    public static TaskUiPluginManager Instance = new TaskUiPluginManager();

    protected override string SubFolder
      {
      get { return string.Empty; }
      }

    protected override bool FileFilter(string fileName)
      {
        return fileName != null && fileName.IndexOf("Welnovel", StringComparison.InvariantCultureIgnoreCase) >= 0;
      }

    protected override void OnError(Exception e, string message)
      {
        EventsLogger.Error(this, e, message);
      }

    protected override void OnDebug(string message)
      {
        EventsLogger.Debug(this, message);
      }
    }
  }
