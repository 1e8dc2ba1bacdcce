/*
 * Data-contract settings for a channel with a scan dimension: a start time, a scan range, a
 * per-scan count, and the fixed channels carried with them.
 */
using System.Runtime.Serialization;

namespace Welnovel.Panel.IPC
{
    [DataContract(Name = "Channel3DParams")]
    public class Channel3DParams
    {
        [DataMember]
        public double StartTime { get; set; }
        [DataMember]
        public double StartScan { get; set; }
        [DataMember]
        public double EndScan { get; set; }
        [DataMember]
        public int CountPerScan { get; set; }
        [DataMember]
        public FixChannel[] FixChannels { get; set; }
    }
}
