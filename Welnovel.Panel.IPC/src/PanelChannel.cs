/*
 * Describes one channel as returned by IPanel.GetChannels and sent through IPanelClient.OnUpdate
 * and OnStopEx. It carries sizing, timing, naming, data format and optional 3D scan parameters.
 */
using System.Runtime.Serialization;

namespace Welnovel.Panel.IPC
{
    [DataContract(Name = "PanelChannel")]
    public class PanelChannel
    {
        [DataMember]
        public int Capacity { get; set; }
        [DataMember]
        public int Count { get; set; }
        [DataMember]
        public bool IsDetector { get; set; }
        [DataMember]
        public double Frequency { get; set; }
        [DataMember]
        public string Units { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public double StartTime { get; set; }
        /// <summary>
        /// A reference type, so it may be null for a channel sent without 3D parameters.
        /// </summary>
        [DataMember]
        public Channel3DParams Channel3DParams { get; set; }
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// An unset value reads as ChannelDataFormat.Double, because Double is the enum's zero
        /// value.
        /// </summary>
        [DataMember]
        public ChannelDataFormat DataFormat { get; set; }
    }
}
