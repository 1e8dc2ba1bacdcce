using System;
using Welnovel.Panel.Plugin.Common;
using Welnovel.VirtualChromatograph.Common.Interfaces;

namespace Welnovel.VirtualChromatograph.Common
{
    /// <summary>
    /// Finds the virtual chromatograph's device plugins (<see cref="ILcDevicePlugin"/>) in the
    /// Welnovel.VirtualChromatograph.* assemblies beside the program.
    /// </summary>
    public class LcDevicePluginManager : PluginManager<ILcDevicePlugin>
    {
        private static LcDevicePluginManager _instance;
        private LcDevicePluginManager() { }
        /// <summary>
        /// Created on first use.
        /// </summary>
        public static LcDevicePluginManager Instance { get { return _instance ?? (_instance = new LcDevicePluginManager()); } }

        protected override string SubFolder
        {
            get { return ""; }
        }

        protected override bool FileFilter(string fileName)
        {
            // Matches anywhere in the file name, in any case; for example
            // "welnovel.virtualchromatograph.pump.dll" passes. A null name is rejected.
            return fileName != null && fileName.IndexOf("VirtualChromatograph", StringComparison.InvariantCultureIgnoreCase) >= 0;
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
