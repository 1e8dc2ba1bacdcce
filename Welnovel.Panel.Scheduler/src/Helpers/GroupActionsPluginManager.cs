/*
 * Loads SchedulerGroupAction plugins through the shared PluginManager base. It keeps one lazily
 * created instance, accepts only matching file names and sends errors and debug messages to
 * EventsLogger.
 */
using System;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.Model;

namespace Welnovel.Panel.Scheduler.Helpers
{
    public class GroupActionsPluginManager : PluginManager<SchedulerGroupAction>
    {
        private static GroupActionsPluginManager _instance;

        public static GroupActionsPluginManager Instance
        {
            // Created on first access; the private constructor keeps other code from making
            // further instances.
            get { return _instance ?? (_instance = new GroupActionsPluginManager()); }
        }

        private GroupActionsPluginManager()
        {
        }

        protected override string SubFolder
        {
            get { return string.Empty; }
        }

        protected override bool FileFilter(string fileName)
        {
            // Only file names containing "Welnovel", in any case, are loaded as plugins.
            return fileName != null && (fileName.IndexOf("Welnovel", StringComparison.InvariantCultureIgnoreCase) >= 0);
        }

        protected override void OnError(Exception e, string message)
        {
            // Records the exception under a fixed identifier string instead of free text.
            EventsLogger.Error(this, e, "{c853ece1-e1a3-4575-b8a9-eb1ba9e61c8e}");
        }

        protected override void OnDebug(string message)
        {
            EventsLogger.Debug(this, message);
        }
    }
}
