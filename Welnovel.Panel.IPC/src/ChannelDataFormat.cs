/*
 * Data-contract enum for PanelChannel.DataFormat, with values Double (0) and Single (1).
 */
using System.Runtime.Serialization;

namespace Welnovel.Panel.IPC
{

    [DataContract(Name = "ChannelDataFormat")]
    public enum ChannelDataFormat
    {
        [EnumMember()]
        Double = 0x0,
        [EnumMember()]
        Single = 1
    }

}
