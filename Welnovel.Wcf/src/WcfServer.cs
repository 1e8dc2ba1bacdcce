using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Welnovel.Wcf
{
    /// <summary>
    /// Hosts one implementer object of a service contract on the named pipe net.pipe://localhost/&lt;name&gt;/Service,
    /// where the panel connection (Welnovel.Analytic31.WcfPanelConnection) and WcfClient look for it. The implementer needs
    /// InstanceContextMode.Single. Endpoints that the application's configuration gives the service are added too.
    /// </summary>
    public class WcfServer<TService, TImpl> where TImpl : TService
    {
        private readonly ServiceHost _host;

        public WcfServer(TImpl implementer, string name)
            : this(implementer, WcfBindings.NamedPipeAddress(name), WcfBindings.CreateNamedPipeBinding())
        {
        }

        protected WcfServer(TImpl implementer, Uri address, Binding binding)
        {
            _host = new ServiceHost(implementer, address);
            _host.AddServiceEndpoint(typeof(TService), binding, "");
            _host.Open();
            WcfLogHelper.Info(this, "Служба {0} открыта: {1}", typeof(TService).Name, address);
        }

        public void Close()
        {
            try
            {
                _host.Close();
            }
            catch (Exception e)
            {
                _host.Abort();
                WcfLogHelper.Error(this, e, "{0c7c6f2e-1d5a-4c41-9e0e-7a8f3b2d6a11}");
            }
        }
    }
}
