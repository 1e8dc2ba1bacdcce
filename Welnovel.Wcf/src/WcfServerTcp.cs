namespace Welnovel.Wcf
{
    /// <summary>
    /// Hosts the implementer over net.tcp at net.tcp://localhost:&lt;port&gt;/&lt;name&gt;/Service; the constructor throws
    /// when the port is taken.
    /// </summary>
    public class WcfServerTcp<TService, TImpl> : WcfServer<TService, TImpl> where TImpl : TService
    {
        public WcfServerTcp(TImpl implementer, string name, int port)
            : base(implementer, WcfBindings.TcpAddress(name, port), WcfBindings.CreateTcpBinding())
        {
        }
    }
}
