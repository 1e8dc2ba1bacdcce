using System;

namespace Welnovel.Panel.Peripheral.Common.UI
{
    /// <summary>
    /// Singleton plugin manager for peripheral UI add-ons; the private constructor means Instance
    /// is the only way to reach it.
    /// </summary>
    public class PeripheralPluginUIManager : Welnovel.Panel.Plugin.Common.PluginManager<IPeripheralPluginUI>
    {
        private PeripheralPluginUIManager() : base()
        {
        }

        protected override string SubFolder
        {
            get { return string.Empty; }
        }

        protected override bool FileFilter(string fileName)
        {
            // Only files whose name contains "Welnovel", in any case, are loaded; a null name
            // yields false because null >= 0 is false.
            return fileName?.IndexOf("Welnovel", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Load errors and debug messages are swallowed here, so a failing add-on just goes missing
        /// without a report.
        /// </summary>
        protected override void OnError(Exception e, string message)
        {            
        }

        protected override void OnDebug(string message)
        {            
        }

        public static PeripheralPluginUIManager Instance = new PeripheralPluginUIManager();        
    }
}
