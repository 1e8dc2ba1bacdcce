using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace Welnovel.ModBus.Slave.ModBusServiceReference
{
    /// <summary>
    /// One request of a ModBus master as the ModBus service hands it to the registered device: the
    /// first register, the count and the data; the device answers with the data read and an error
    /// code (0 when none).
    /// </summary>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ModBusWcfEventArgs", Namespace = "http://schemas.datacontract.org/2004/07/Welnovel.ModBusWcfServer")]
    public class ModBusWcfEventArgs
    {
        [DataMember]
        public ushort Address { get; set; }

        [DataMember]
        public ushort Quantity { get; set; }

        [DataMember]
        public byte[] Data { get; set; }

        [DataMember]
        public byte Error { get; set; }
    }
}
