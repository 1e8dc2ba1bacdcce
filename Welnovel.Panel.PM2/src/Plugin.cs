/*
 * Describes the PM2 plugin to the host: its identifier, its name, description and icon from
 * resources, Ethernet and UDP as connection types, its device type and category, and a default
 * connection string. GetInstrument builds the instrument object, and Search hands the host's
 * callback to Pm2Searcher, which reports devices it finds.
 */
namespace Welnovel.Panel.PM2
{
    using System.Collections.Generic;

    using Common;

    using Welnovel.Panel.PM2.Helpers;
    using Welnovel.Panel.PM2.Properties;

    using Welnovel.Panel.Plugin.Common;

    public class Plugin : IPlugin, IPluginInfo, IPluginSearch
    {
        public const string Id = "PM2";

        /// <summary>
        /// The explicit interface member returns the same constant as the public Id field.
        /// </summary>
        string IPluginMetadata.Id
        {
            get
            {
                return Id;
            }
        }

        public string Name
        {
            get
            {
                return Resources.Plugin_Name;
            }
        }

        public string Description
        {
            get
            {
                return Resources.PluginDescription;
            }
        }

        /// <summary>
        /// The same array instance backs every read of SupportedConnectionTypes.
        /// </summary>
        private readonly IEnumerable<ConnectionType> _supportedConnectionTypes = new[] { ConnectionType.Eth, ConnectionType.Udp };

        public IEnumerable<ConnectionType> SupportedConnectionTypes
        {
            get
            {
                return _supportedConnectionTypes;
            }
        }

        public DeviceType DeviceType
        {
            get
            {
                return DeviceType.Chromatograph;
            }
        }

        public InstrumentCategory InstrumentCategory
        {
            get
            {
                return InstrumentCategory.Portable;
            }
        }

        /// <summary>
        /// A new Instrument is created on each call; none is cached or reused.
        /// </summary>
        public IInstrument GetInstrument()
        {
            return new Instrument();
        }

        public string PluginIcon
        {
            get
            {
                return Resources.Icon;
            }
        }

        public string PluginSvg { get; set; }

        void IPluginSearch.Search(System.Action<ConnectionParameters> findedAction)
        {
            // Discovery is delegated entirely; the callback receives whatever ConnectionParameters
            // the searcher reports.
            Pm2Searcher.Search(findedAction);
        }

        public string DefaultConnectionParameters
        {
            get
            {
                // Only Port is set, to 4001; other fields keep their defaults, and the string is
                // serialized anew on each read.
                return (new ConnectionParameters { Port = 4001 }).Serialize();
            }
        }
    }
}
