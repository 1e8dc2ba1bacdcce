/*
 * Supplies the single shared loader for group action UI plugins. It accepts only files whose names
 * contain a fixed marker and routes the loader's error and debug messages to the events logger.
 */
namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    using System;

    using Welnovel.Converter.Logger;
    using Welnovel.Panel.Plugin.Common;

    internal class GroupActionsUIPluginManager : PluginManager<IGroupActionUIPlugin>
    {
        private static GroupActionsUIPluginManager _instance;
        
        public static GroupActionsUIPluginManager Instance
        {
            get
            {
                // The instance is created on the first read and the same one is returned on every
                // later read.
                return _instance ?? (_instance = new GroupActionsUIPluginManager());
            }
        }

        protected override string SubFolder
        {
            get
            {
                return String.Empty;
            }
        }

        protected override bool FileFilter(string fileName)
        {
            // Accepts only file names that contain "Welnovel" in any letter case; a null name is
            // rejected.
            return ((fileName != null) && (fileName.IndexOf("Welnovel", StringComparison.InvariantCultureIgnoreCase) >= 0));
        }

        /// <summary>
        /// Both logging overrides pass this instance to EventsLogger as the message source.
        /// </summary>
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
