namespace Welnovel.Panel.PM2
{
    /// <summary>
    /// A channel of the current session (Instrument.SessionChannels); callers use no members.
    /// </summary>
    public interface IChannel
    {
    }
}
