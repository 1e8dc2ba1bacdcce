using Welnovel.Periphery.Connection;

namespace Welnovel.Periphery.ASHS
{
    /// <summary>
    /// The connection half of HSDeviceBase: frames to and from the channel go through a
    /// PanelConnectionWrapper (C0 ... CRC16 C1), whose frames feed the HS protocol connection.
    /// </summary>
    public abstract partial class HSDeviceBase<M, S, T>
    {
        protected PanelConnectionWrapper CreateWrapper()
        {
            return new PanelConnectionWrapper(Communication.Channel.SendData);
        }

        protected virtual HSConnection InitHSConnection()
        {
            var connection = new HSConnection(Wrapper.Send);
            Wrapper.OnData += connection.ConnectionCheckCadr;
            return connection;
        }
    }
}
