/*
 * Gives a lazily created, single shared manager that loads ICommunicationChannelSettingsUi plugins
 * through the PluginManager base class, using an empty subfolder and accepting only files whose
 * names contain Welnovel.
 */
using System;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.InterCom.UI
{
    public class CommunicationChannelSettingsUiPluginManager : PluginManager<ICommunicationChannelSettingsUi>
    {
        static CommunicationChannelSettingsUiPluginManager _instance;

        public static CommunicationChannelSettingsUiPluginManager Instance
        {
            // Created on first access; every later call returns the same object.
            get { return _instance ?? (_instance = new CommunicationChannelSettingsUiPluginManager()); }
        }

        /// <summary>
        /// Private, so Instance is the only way to obtain a manager.
        /// </summary>
        private CommunicationChannelSettingsUiPluginManager() { }

        protected override string SubFolder
        {
            get { return String.Empty; }
        }

        protected override bool FileFilter(string fileName)
        {
            // The match ignores case and accepts the text anywhere in the name, so
            // "welnovel.Sms.dll" passes; a null name fails.
            return fileName != null && fileName.IndexOf("Welnovel", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// These empty overrides drop the base class's error and debug reports.
        /// </summary>
        protected override void OnError(Exception e, string message) { }

        protected override void OnDebug(string message) { }
    }
}
