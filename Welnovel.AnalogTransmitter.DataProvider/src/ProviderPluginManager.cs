/*
 * Specializes the generic plugin manager for transmitter data provider plugins. It exposes one
 * shared instance, names the plugin interface's assembly, uses an empty subfolder, filters
 * candidate file names, and routes error and debug messages to EventsLogger.
 */
using System;
using System.Reflection;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.AnalogTransmitter.DataProvider
{
    public class ProviderPluginManager : PluginManager<ITransmitterDataProviderPlugin>
    {
        /// <summary>
        /// The private constructor makes this field the only instance.
        /// </summary>
        public static ProviderPluginManager Instance = new ProviderPluginManager();

        private ProviderPluginManager()
        {

        }

        protected override Assembly UseOnlyAssebly
        {
            get
            {
                return typeof(ITransmitterDataProviderPlugin).Assembly;
            }
        }

        protected override string SubFolder
        {
            get { return ""; }
        }

        /// <summary>
        /// Rejects null or empty names and any name containing "MXIO" (case-sensitive), so
        /// "Io.MXIO.dll" is skipped and "Io.dll" passes.
        /// </summary>
        protected override bool FileFilter(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && !fileName.Contains("MXIO");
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
