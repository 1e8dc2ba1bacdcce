/*
 * Data-contract record of six plain integers returned by IPanel.GetEmergencyInfo. No member holds
 * logic, so the meaning of the flag, error and reserved values lies with the two ends of the
 * channel.
 */
using System.Runtime.Serialization;


namespace Welnovel.Panel.IPC
{
    [DataContract(Name = "ChromatographEmergencyInfo")]
    public class ChromatographEmergencyInfo
    {
        [DataMember]
        public int Flag1 { get; set; }
        [DataMember]
        public int Flag2 { get; set; }
        [DataMember]
        public int Flag3 { get; set; }
        [DataMember]
        public int DeviceError { get; set; }
        [DataMember]
        public int Reserved1 { get; set; }
        [DataMember]
        public int Reserved2 { get; set; }
    }
}
