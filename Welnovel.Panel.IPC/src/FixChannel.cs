/*
 * One fixed channel in Channel3DParams.FixChannels. It is marked both as a WCF data contract and
 * as binary-serializable.
 */
using System.Runtime.Serialization;
using System;

namespace Welnovel.Panel.IPC
{
    [DataContract(Name = "FixChannel")]
    [Serializable]
    public class FixChannel
    {
        [DataMember]
        public double WaveLength { get; set; }
        /// <summary>
        /// Only a FixChannel built with new starts at 1, because DataContractSerializer skips field
        /// initializers when it creates objects.
        /// </summary>
        double _channelWidth = 1;
        [DataMember]
        public double ChannelWidth
        {
            get { return _channelWidth; }
            set { _channelWidth = value; }

        }
        [DataMember]
        public string Name { get; set; }
    }
}
