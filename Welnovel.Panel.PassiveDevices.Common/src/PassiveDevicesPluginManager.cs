/*
 * A lazily created singleton plugin manager for passive-device plugins. It accepts only files
 * whose names contain a fixed word, matched case-insensitively, and sends errors and debug
 * messages to the converter's event logger.
 */
using System;

namespace Welnovel.Panel.PassiveDevices.Common
{
    public class PassiveDevicesPluginManager : Welnovel.Panel.Plugin.Common.PluginManager<IPassiveDevicePlugin>
    {
        private static PassiveDevicesPluginManager _instance;
        private PassiveDevicesPluginManager() { }
        public static PassiveDevicesPluginManager Instance { get { return _instance ?? (_instance = new PassiveDevicesPluginManager()); } }

        protected override string SubFolder
        {
            get { return ""; }
        }

        protected override bool FileFilter(string fileName)
        {
            // A null name is rejected, and a name like "abc.WELNOVEL.dll" passes because the
            // invariant-culture, case-ignoring search finds the word.
            return fileName != null && !(fileName.IndexOf("Welnovel", StringComparison.InvariantCultureIgnoreCase) < 0);
        }

        protected override void OnError(Exception e, string message)
        {
            Welnovel.Converter.Logger.EventsLogger.Error(this, e, message);
        }

        protected override void OnDebug(string message)
        {
            Welnovel.Converter.Logger.EventsLogger.Debug(this, message);
        }
    }
}
