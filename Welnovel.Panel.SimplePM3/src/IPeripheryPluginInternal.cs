namespace Welnovel.Panel.SimplePM3
{
    /// <summary>
    /// A periphery plugin that the instrument's autosampler ports know by a one-byte id: the id an
    /// Identification packet (AutosamplerPacketType.Identification) carries in its second byte.
    /// </summary>
    public interface IPeripheryPluginInternal
    {
        byte Id { get; }
    }
}
