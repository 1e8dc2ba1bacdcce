/*
 * Plugin entry point that creates an MSD processor for an instrument. It sets the communication
 * log suffix from Flags before each new processor is created.
 */
using System;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.MsdProcessor
{
    public class Plugin : IMsdProcessorPlugin, IPluginMetadata
    {
        public string Id
        {
            // Returned unchanged as the plugin's identifier.
            get { return "MainMsdProcessorPlkugin"; }
        }

        public IMsdProcessor GetProcessor(IInstrument instrument)
        {
            Msd.Communication.Log.Suffix = Flags.LogSuffix;
            return new SimplePM3.MSD.MsdProcessor(instrument);
        }
    }
}
