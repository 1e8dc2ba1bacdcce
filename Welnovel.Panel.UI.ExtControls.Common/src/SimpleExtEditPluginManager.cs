/*
 * Same plugin-manager pattern as for IExtEdit, but for plugins that implement ISimpleExtEdit, with
 * its own lazily created instance. It supplies an empty subfolder and a name filter to
 * PluginManager and routes the base's error and debug messages to EventsLogger with itself as
 * source.
 */
using System;
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;

using Welnovel.Converter.Logger;


namespace Welnovel.Panel.UI.ExtControls.Common
{
    public class SimpleExtEditPluginManager: PluginManager<ISimpleExtEdit>
    {
        private static SimpleExtEditPluginManager _instance;

        /// <summary>
        /// Builds the key "DeviceId_ParamId", for example "3_7"; a null param throws.
        /// </summary>
        public static string GetPluginId(Param param)
        {
            return string.Format("{0}_{1}", param.Id.DeviceId, param.Id.ParamId);
        }
        public static SimpleExtEditPluginManager Instance
        {
            get
            {
                // Created on first read with MaskSearch off, then reused.
                return _instance ?? (_instance = new SimpleExtEditPluginManager { MaskSearch = false});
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
