using System;
using System.ServiceModel;

namespace Welnovel.Wcf
{
    /// <summary>
    /// The bindings the servers and clients share, set as the panel connection (Welnovel.Analytic31.WcfPanelConnection) sets its named pipe: no
    /// security and large messages.
    /// </summary>
    internal static class WcfBindings
    {
        public static Uri NamedPipeAddress(string name)
        {
            return new Uri("net.pipe://localhost/" + name + "/Service");
        }

        public static Uri TcpAddress(string name, int port)
        {
            return new Uri("net.tcp://localhost:" + port + "/" + name + "/Service");
        }

        public static NetNamedPipeBinding CreateNamedPipeBinding()
        {
            // In buffered transfer, WCF requires MaxBufferSize to equal MaxReceivedMessageSize. A
            // single string over 1,000,000 characters still fails to read.
            return new NetNamedPipeBinding
            {
                Security = { Mode = NetNamedPipeSecurityMode.None },
                MaxBufferSize = 1000000000,
                MaxReceivedMessageSize = 1000000000L,
                MaxBufferPoolSize = 1000000000L,
                ReaderQuotas = { MaxStringContentLength = 1000000 }
            };
        }

        public static NetTcpBinding CreateTcpBinding()
        {
            // The same quotas as the named pipe binding. The two sizes must stay equal here too.
            return new NetTcpBinding(SecurityMode.None)
            {
                MaxBufferSize = 1000000000,
                MaxReceivedMessageSize = 1000000000L,
                MaxBufferPoolSize = 1000000000L,
                ReaderQuotas = { MaxStringContentLength = 1000000 }
            };
        }
    }
}
