/*
 * Names the two numeric formats a channel's data can be held in.
 */
namespace Welnovel.Panel.Common
{
    public enum ChannelDataFormat
    {
        Double,
        Single,
    }
}
