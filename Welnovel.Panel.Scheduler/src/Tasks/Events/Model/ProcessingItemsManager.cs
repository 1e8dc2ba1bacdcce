/*
 * Singleton plugin manager for ProcessingItem types. It uses no subfolder, accepts every file name
 * in its filter, and sends error and debug messages to EventsLogger.
 */
using System;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    public class ProcessingItemsManager : PluginManager<ProcessingItem>
    {
        /// <summary>
        /// The static readonly field creates the single instance once, and every caller shares it.
        /// </summary>
        public static ProcessingItemsManager Instance => _instance;
        private static readonly ProcessingItemsManager _instance = new ProcessingItemsManager();

        #region Overrides of PluginManager<ProcessingItem>

        protected override string SubFolder => string.Empty;

        protected override bool FileFilter(string fileName) => true;

        protected override void OnError(Exception e, string message)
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
