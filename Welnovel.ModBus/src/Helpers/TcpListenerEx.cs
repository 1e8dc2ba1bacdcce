/*
 * Exposes TcpListener's protected Active flag as a public read-only property, so Server.IsWorking
 * can report whether the listener is started.
 */
using System.Net;
using System.Net.Sockets;

namespace Welnovel.ModBus.Helpers
{
    public class TcpListenerEx : TcpListener
    {
        public TcpListenerEx(IPEndPoint localEp)
            : base(localEp)
        {
        }

        public TcpListenerEx(IPAddress localaddr, int port)
            : base(localaddr, port)
        {
        }

        public new bool Active
        {
            get { return base.Active; }
        }
    }
}
