/*
 * Internal packet type codes 0x01 to 0x06. Zero is not a defined member.
 */
namespace Welnovel.Panel.PM2
{
    internal enum AutosamplerPacketType
    {
        Identification = 0x01,
        Command = 0x02,
        TransmittionControl = 0x03,
        CompletionControl = 0x04,
        ExternalButtonManipulation = 0x05,
        TransferToPlugin = 0x06,
    }
}
