/*
 * Provides one shared plugin manager for IPlugin instances and makes it enumerable over the loaded
 * plugins. The overrides supply an empty sub-folder, a filter that accepts every file name, and
 * routing of errors and debug messages to EventsLogger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Common
{
    public class PluginFactory : PluginManager<IPlugin>, IEnumerable<IPlugin>
    {
        private static PluginFactory _instance;
        public static PluginFactory Instance
        {
            // The instance is created on first access and returned on every later call. Panels
            // returns this same object.
            get { return _instance ?? (_instance = new PluginFactory()); }
        }

        public static PluginFactory Panels
        {
            get { return Instance; }
        }

        protected override string SubFolder
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns true for every name, so no file is excluded at this level.
        /// </summary>
        protected override bool FileFilter(string fileName)
        {
            return true;
        }

        protected override void OnError(Exception e, string message)
        {
            EventsLogger.Error(this, e, message);
        }

        protected override void OnDebug(string message)
        {
            EventsLogger.Debug(this, message);
        }

        public IEnumerator<IPlugin> GetEnumerator()
        {
            return Plugins.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
