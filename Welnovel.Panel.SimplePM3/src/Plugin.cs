/*
 * Registers the PM3 instrument with the panel's plugin system. It reports its name, description
 * and icon from resources, the Gc category, and support for Ethernet and USB-RS232 connections.
 * The host creates instruments through GetInstrument and finds devices through Search, which
 * delegates to Pm3Searcher. The Id constant ties the plugin metadata to the default connection
 * parameters.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.SimplePM3.Helpers;
using Welnovel.Panel.SimplePM3.Properties;

namespace Welnovel.Panel.SimplePM3
{
    public class Plugin : IPlugin, IDevicePlugin, IPluginInfo, IPluginMetadata, IPluginSearch
    {
        #region Implementation PluginSearch

        void IPluginSearch.Search(Action<ConnectionParameters> findedAction)
        {
            // The three device types are combined with bitwise OR into one value, so a single
            // search call covers all of them.
            Pm3Searcher.Search(findedAction, DeviceType.Pm3As03 | DeviceType.Pm3As01 | DeviceType.Pm3As02, false);
        }

        #endregion Implementation PluginSearch

        #region Implementation PluginInfo

        private readonly IEnumerable<ConnectionType> _supportedConnectionTypes = new[]
                                                                                     {
                                                                                         ConnectionType.Ethernet,
                                                                                         ConnectionType.UsbRs232,
                                                                                     };

        public const string Id = "PM3";

        /// <summary>
        /// The explicit implementation returns the same constant as the public Id field, which also
        /// names the plugin in DefaultConnectionParameters.
        /// </summary>
        string IPluginMetadata.Id
        {
            get { return Id; }    
        }

        public string Name
        {
            get { return Resources.Plugin_Name; }   
        }

        public string Description
        {
            get { return Resources.Plugin_Description; }   
        }

        public IEnumerable<ConnectionType> SupportedConnectionTypes
        {
            get { return _supportedConnectionTypes; }
        }

        public DeviceType DeviceType
        {
            get
            {
                return DeviceType.Instrument;
            }
        }

        public InstrumentCategory InstrumentCategory
        {
            get { return InstrumentCategory.Gc; }
        }

        IInstrument IPlugin.GetInstrument()
        {
            // Each call builds a new, separate Instrument; no instance is cached or shared.
            return new Instrument();
        }

        public string PluginIcon
        {
            get { return Resources.Icon; }
        }
        public string PluginSvg
        {
            // No SVG is offered, so PluginIcon is the only image this plugin returns.
            get { return null; }
        }

        public string DefaultConnectionParameters
        {
            get 
            {
                // Serializes afresh on every read, with port 2010 and this plugin's Id. Other
                // ConnectionParameters fields keep their defaults.
                return new ConnectionParameters { Port = 2010, PluginId = Id }.Serialize();
            }
        }

        #endregion Implementation PluginInfo
    }
}
