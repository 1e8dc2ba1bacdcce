using System.ServiceModel;

namespace Welnovel.Wcf
{
    /// <summary>
    /// WcfClient of a service hosted by WcfServerTcp on this machine: net.tcp://localhost:&lt;port&gt;/&lt;name&gt;/Service.
    /// </summary>
    public class WcfClientTcp<TService, TCallback, TImpl> : WcfClient<TService, TCallback, TImpl> where TService : class where TImpl : TCallback
    {
        private readonly int _port;

        public WcfClientTcp(TImpl callback, string name, int port)
            : base(callback, name)
        {
            _port = port;
        }

        /// <summary>
        /// Unlike the base, no configured endpoint is looked up: the TCP binding and the localhost
        /// address with the given port are always used.
        /// </summary>
        protected override DuplexChannelFactory<TService> CreateFactory(InstanceContext callbackInstance, string name)
        {
            return new DuplexChannelFactory<TService>(callbackInstance, WcfBindings.CreateTcpBinding(), new EndpointAddress(WcfBindings.TcpAddress(name, _port)));
        }
    }
}
