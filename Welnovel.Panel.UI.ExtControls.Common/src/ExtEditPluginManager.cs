/*
 * Loads plugins that implement IExtEdit through the shared PluginManager base and hands out one
 * lazily created instance. The overrides give the base an empty subfolder and a file-name filter,
 * and send its error and debug messages to EventsLogger with the manager as source. GetPluginId
 * builds the key for a parameter.
 */
using System;
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;

using Welnovel.Converter.Logger;


namespace Welnovel.Panel.UI.ExtControls.Common
{
    public class ExtEditPluginManager: PluginManager<IExtEdit>
    {
        private static ExtEditPluginManager _instance;

        /// <summary>
        /// Joins the device id and the parameter id with an underscore, so DeviceId 3 and ParamId 7
        /// give "3_7"; param must not be null.
        /// </summary>
        public static string GetPluginId(Param param)
        {
            return string.Format("{0}_{1}", param.Id.DeviceId, param.Id.ParamId);
        }
        public static ExtEditPluginManager Instance
        {
            get
            {
                // The instance is created on the first read, with MaskSearch set to false, and the
                // same object is returned after that.
                return _instance ?? (_instance = new ExtEditPluginManager { MaskSearch = false});
            }
        }

        protected override string SubFolder
        {
            get { return string.Empty; }
        }

        protected override bool FileFilter(string fileName)
        {
            // Only file names containing "Welnovel" in any letter case are loaded, and a null name
            // is rejected.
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
