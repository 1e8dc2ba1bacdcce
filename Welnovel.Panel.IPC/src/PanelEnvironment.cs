/*
 * Data contract returned by IPanel.GetEnvironment, carrying pressure and temperature as doubles
 * with no units fixed by the type.
 */
using System.Runtime.Serialization;

namespace Welnovel.Panel.IPC
{
    [DataContract(Name = "PanelEnvironment")]
    public class PanelEnvironment
    {
        [DataMember]
        public double Pressure { get; set; }
        [DataMember]
        public double Temperature { get; set; }
    }
}
