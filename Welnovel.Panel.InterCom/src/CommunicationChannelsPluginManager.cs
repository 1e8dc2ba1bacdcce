using System;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.InterCom
{
    public class CommunicationChannelsPluginManager : PluginManager<ICommunicationChannel>
    {
        static CommunicationChannelsPluginManager _instance;

        public static CommunicationChannelsPluginManager Instance
        {
            // Created on first access.
            get { return _instance ?? (_instance = new CommunicationChannelsPluginManager()); }
        }

        private CommunicationChannelsPluginManager() { }

        protected override string SubFolder
        {
            get { return String.Empty; }
        }

        protected override bool FileFilter(string fileName)
        {
            // Only files whose name contains "Welnovel", in any case, are considered. A null name
            // never matches.
            return fileName != null && fileName.IndexOf("Welnovel", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Plugin load errors and debug messages are dropped.
        /// </summary>
        protected override void OnError(Exception e, string message) { }

        protected override void OnDebug(string message) { }
    }
}
