/*
 * Enumerates autosampler packet kinds, each tied to a fixed code from 0x01 to 0x06.
 */
namespace Welnovel.Panel.SimplePM3
{
    enum AutosamplerPacketType
    {
        Identification = 0x01,
        Command = 0x02,
        TransmittionControl = 0x03,
        CompletionControl = 0x04,
        ExternalButtonManipulation=0x05,
        TransferToPlugin=0x06
    }
}
