using Welnovel.Periphery.Connection;

namespace Welnovel.Periphery.AS2M24
{
    /// <summary>
    /// The connection half of AS24Device: frames to and from the channel (Moxa or COM) go through a
    /// PanelConnectionWrapper (C0 ... CRC16 C1), whose frames feed the AS24 protocol connection.
    /// </summary>
    public partial class AS24Device
    {
        private PanelConnectionWrapper CreateWrapper()
        {
            return new PanelConnectionWrapper(Communication.Channel.SendData);
        }

        private AS24Connection CreateConnection()
        {
            var connection = new AS24Connection(Wrapper.Send, Config);
            Wrapper.OnData += connection.ConnectionCheckCadr;
            connection.RawData += AS24Connection_OnLogIn;
            connection.DataSend += AS24Connection_OnLogOut;
            connection.StateCadr += AS24Connection_OnLogState;
            connection.OnConfigChanged += AS24Connection_ConfigChanged;
            connection.OnStartAnalyse += AS24ConnectionOnStartAnalyse;
            connection.PropertyChanged += AS24ConnectionPropertyChanged;
            connection.OnLog += PostLogInfoFile;
            return connection;
        }
    }
}
