/*
 * A single shared manager for IMsdProcessorPlugin, reached through Instance because the
 * constructor is private. It passes an empty subfolder to the base, accepts only files whose name
 * contains "Welnovel" in any case, and routes the base class's errors and debug messages to
 * EventsLogger.
 */
using System;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Common.Helpers
{
    public class MsdProcessorPluginManager : PluginManager<IMsdProcessorPlugin>
    {
        public static MsdProcessorPluginManager Instance { get; } = new MsdProcessorPluginManager();

        private MsdProcessorPluginManager()
        {
        }

        #region Overrides of PluginManager<IMsdProcessorPlugin>

        protected override string SubFolder
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// A file is taken only if its name contains "Welnovel", compared without regard to case. A
        /// null name is rejected.
        /// </summary>
        protected override bool FileFilter(string fileName)
        {
            if (fileName == null) return false;
            var index = fileName.IndexOf("Welnovel", StringComparison.InvariantCultureIgnoreCase);
            return index >= 0;
        }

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
