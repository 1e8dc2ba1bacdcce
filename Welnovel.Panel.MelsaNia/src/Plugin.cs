/*
 * Registers the instrument driver with the host through fixed metadata, a fresh Instrument per
 * request, a device search handed to Searcher, and default connection parameters built from
 * Address. Address is read once, when the class is first used, from the "MelsaNiaAddress" app
 * setting, or falls back to DefaultAddress.
 */
using System.Collections.Generic;
using System.Net;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Properties;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.MelsaNia {

    public class Plugin : IPlugin, IPluginSearch {
        public const string Id = "MelsaNia";

        /// <summary>
        /// The factory address of the instrument; the "MelsaNiaAddress" application setting (or this
        /// field) points it elsewhere, e.g. at 127.0.0.1 for a stand-in.
        /// </summary>
        public const string DefaultAddress = "192.168.1.201";
        /// <summary>
        /// Public and mutable; DefaultConnectionParameters reads it on each call, so a later
        /// assignment changes the defaults it produces.
        /// </summary>
        public static string Address = System.Configuration.ConfigurationManager.AppSettings["MelsaNiaAddress"] ?? DefaultAddress;

        string IPluginMetadata.Id { get { return Id; } }
        public string Name { get { return Id; } }
        public string Description { get { return Id; } }
        IInstrument IPlugin.GetInstrument() { return new Instrument(); }

        public string PluginIcon { get { return Resources.PluginIcon; } }
        public string PluginSvg { get; set; }

        public string DefaultConnectionParameters {
            get {
                // IPAddress.Parse throws FormatException on a setting that is not an address; a
                // parsed address is packed into a uint along with port 9720, and the whole set is
                // serialized to a string.
                return Welnovel.Panel.Common.Primitives.Helpers.Serializer.SerializeToStrig(
                    new ConnectionParameters {
                        Address = (uint) IPAddress.Parse(Address).Address,
                        Port = 9720,
                        ConnectionType = ConnectionType.NetSocket,
                        DeviceType = DeviceType.Instrument,
                    });
            }
        }

        /// <summary>
        /// Only NetSocket is offered, matching the connection type in the default parameters.
        /// </summary>
        IEnumerable<ConnectionType> IPlugin.SupportedConnectionTypes {
            get {
                yield return ConnectionType.NetSocket;
            }
        }

        public DeviceType DeviceType { get { return DeviceType.Instrument; } }
        public InstrumentCategory InstrumentCategory { get { return InstrumentCategory.GC; } }

        public void Search(System.Action<ConnectionParameters> findedAction) {
            Searcher.Search(findedAction);
        }
    }
}
