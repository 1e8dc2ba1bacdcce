/*
 * Singleton plugin manager for peripheral plugins: its file filter passes only names containing a
 * fixed word, and it sends error and debug output to the event logger.
 */
using Welnovel.Converter.Logger;
using Welnovel.Panel.Plugin.Common;
using System;

namespace Welnovel.Panel.Peripheral.Common
{
    public class PeripheralPluginManager : PluginManager<IPeripheralPlugin>
    {
        /// <summary>
        /// Created during static initialization, so Instance never returns null.
        /// </summary>
        private static readonly PeripheralPluginManager ThisInstance = new PeripheralPluginManager();

        public static PeripheralPluginManager Instance { get { return ThisInstance; } }

        protected override string SubFolder
        {
            get
            {
                return string.Empty;
            }
        }

        protected override bool FileFilter(string fileName)
        {
            // The match is case-insensitive and may appear anywhere in the name; a null name is
            // rejected.
            return fileName != null && (fileName.IndexOf("Welnovel", StringComparison.InvariantCultureIgnoreCase) >= 0);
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
