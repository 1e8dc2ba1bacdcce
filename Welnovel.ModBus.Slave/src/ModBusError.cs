/*
 * Error codes for data contracts: None, the eight standard Modbus exception codes 1 to 8, and two
 * further codes.
 */
using System.Runtime.Serialization;

namespace Welnovel.ModBus.Slave
{
    /// <summary>
    /// Ошибки
    /// </summary>
    [DataContract(Name = "ModBusError")]
    public enum ModBusError
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Illegalfunction = 0x01,
        [EnumMember]
        IllegalDataAddress = 0x02,
        [EnumMember]
        IllegalDataValue = 0x03,
        [EnumMember]
        DeviceFailure = 0x04,
        [EnumMember]
        Acknowledge = 0x05,
        [EnumMember]
        SlaveDeviceBusy = 0x06,
        [EnumMember]
        NegativeAcknowledge = 0x07,
        [EnumMember]
        MemoryParityError = 0x08,
        /// <summary>
        /// These two lack EnumMember, so unlike the others they are not declared as contract
        /// members.
        /// </summary>
        DeviceNotConnected = 0x32,
        CommandNotExecuted = 0x33
    }
}
