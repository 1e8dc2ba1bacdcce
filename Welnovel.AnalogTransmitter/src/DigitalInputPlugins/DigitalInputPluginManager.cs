/*
 * Singleton PluginManager for digital input plugins. Its overrides give the base loader the
 * assembly that defines IDigitalInputPlugin, an empty subfolder and a file-name filter, and they
 * route the loader's error and debug messages to EventsLogger.
 */
using System;
using System.Reflection;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.AnalogTransmitter.DigitalInputPlugins
{
    public class DigitalInputPluginManager : PluginManager<IDigitalInputPlugin>
    {
        /// <summary>
        /// The private constructor makes this field the only instance.
        /// </summary>
        public static DigitalInputPluginManager Instance = new DigitalInputPluginManager();

        private DigitalInputPluginManager()
        {
        }

        protected override Assembly UseOnlyAssebly
        {
            get { return typeof(IDigitalInputPlugin).Assembly; }
        }

        protected override string SubFolder
        {
            get { return String.Empty; }
        }

        protected override Boolean FileFilter(String fileName)
        {
            // Rejects null or empty names and any name containing "MXIO" (case-sensitive match).
            return !String.IsNullOrEmpty(fileName) && !fileName.Contains("MXIO");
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
