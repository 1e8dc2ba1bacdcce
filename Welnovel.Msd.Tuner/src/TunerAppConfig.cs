/*
 * Tuner settings persisted through the AppConfig base under the name Tuner: favourite property
 * ids, read and written by Globals, plus two address strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Tuner
{
    [XmlType("Tuner")]
    public class TunerAppConfig : AppConfig
    {
        private List<int> _msdFavPropertyIds;
        [XmlAttribute]
        public List<int> MsdFavPropertyIds
        {
            get
            {
                return _msdFavPropertyIds;
            }
            set
            {
                // Null becomes an empty list, so this is never null after construction or
                // deserialization; Globals reads its Count without checking.
                _msdFavPropertyIds = value ?? new List<int>();
            }
        }

        [XmlAttribute]
        public string LowerAddress
        {
            get; set;
        }

        [XmlAttribute]
        public string UpperAddress
        {
            get; set;
        }

        public TunerAppConfig() : base("Tuner", new string[] { "Welnovel", "Tuner" })
        {
            MsdFavPropertyIds = null;

            LowerAddress = "192.168.55.1";
            UpperAddress = "192.168.55.253";
        }
    }
}
