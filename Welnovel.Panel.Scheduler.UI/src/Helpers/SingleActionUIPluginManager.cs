/*
 * Provides a single shared PluginManager for ISingleActionUIPlugin, with its load errors and debug
 * messages sent to EventsLogger. The base class drives loading, and this class supplies the
 * subfolder, the file filter and the logging hooks.
 */
using System;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Scheduler.UI.Helpers
  {
  /// <summary>
  /// Lazily created loader for single-action UI plugins, picking only files whose name contains
  /// "Welnovel", ignoring case.
  /// </summary>
  class SingleActionUIPluginManager : PluginManager<ISingleActionUIPlugin>
    {
    #region Construction and Destruction

      private static SingleActionUIPluginManager _instance;

      /// <summary>
      /// The instance is created on first access.
      /// </summary>
      public static SingleActionUIPluginManager Instance
      {
          get { return _instance ?? (_instance = new SingleActionUIPluginManager()); }
      }

      /// <summary>
      /// Returns an empty string instead of a folder name.
      /// </summary>
      protected override string SubFolder
    {
      get { return string.Empty; }
    }

      protected override bool FileFilter(string fileName)
    {
      // This is a substring test, so the text may sit anywhere in the file name; a null name is
      // rejected before the search.
      return fileName != null && fileName.IndexOf("Welnovel", StringComparison.InvariantCultureIgnoreCase) >= 0;
    }

      protected override void OnError(System.Exception e, string message)
    {
      EventsLogger.Error(this, e, message);
    }

      protected override void OnDebug(string message)
    {
      EventsLogger.Debug(this, message);
    }
    #endregion
    }
}
