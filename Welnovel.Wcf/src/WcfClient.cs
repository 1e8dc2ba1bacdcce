using System;
using System.Linq;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Threading;

namespace Welnovel.Wcf
{
    /// <summary>
    /// Duplex client of a service hosted by WcfServer under the same name (net.pipe://localhost/&lt;name&gt;/Service),
    /// or of the client endpoint of that name when the application's configuration holds one. The callback
    /// object receives the service's calls. SyncOpen connects once; Open keeps the connection up in the
    /// background and connects again after it drops. Connected and Disconnected tell of each change.
    /// </summary>
    public class WcfClient<TService, TCallback, TImpl> where TService : class where TImpl : TCallback
    {
        /// <summary>
        /// Milliseconds between keeper ticks.
        /// </summary>
        private const int ReconnectInterval = 1000;

        private readonly object _sync = new object();
        private readonly string _name;
        private DuplexChannelFactory<TService> _factory;
        private TService _service;
        private Timer _keeper;

        public WcfClient(TImpl callback, string name)
        {
            Callback = callback;
            _name = name;
        }

        public TImpl Callback { get; private set; }

        public TService Service
        {
            get { return _service; }
        }

        public bool IsConnected
        {
            get
            {
                var channel = _service as ICommunicationObject;
                return channel != null && channel.State == CommunicationState.Opened;
            }
        }

        public event EventHandler Connected;

        public event EventHandler Disconnected;

        /// <summary>
        /// A configured client endpoint of the same name wins over the default named pipe address.
        /// </summary>
        protected virtual DuplexChannelFactory<TService> CreateFactory(InstanceContext callbackInstance, string name)
        {
            var client = ConfigurationManager.GetSection("system.serviceModel/client") as ClientSection;
            if (client != null && client.Endpoints.Cast<ChannelEndpointElement>().Any(e => e.Name == name))
                return new DuplexChannelFactory<TService>(callbackInstance, name);
            return new DuplexChannelFactory<TService>(callbackInstance, WcfBindings.CreateNamedPipeBinding(), new EndpointAddress(WcfBindings.NamedPipeAddress(name)));
        }

        public bool SyncOpen()
        {
            return Connect(false);
        }

        private bool Connect(bool byKeeper)
        {
            // Keeper ticks, SyncOpen and Close run one at a time. A tick that waited here sees
            // IsConnected and returns.
            lock (_sync)
            {
                // A keeper tick that comes after Close does not connect again.
                if (byKeeper && _keeper == null) return false;
                if (IsConnected) return true;
                DuplexChannelFactory<TService> factory = null;
                try
                {
                    factory = CreateFactory(new InstanceContext(Callback), _name);
                    var service = factory.CreateChannel();
                    var channel = (ICommunicationObject)service;
                    channel.Open();
                    // Hooked only after Open succeeds, so a failed attempt raises no Disconnected.
                    channel.Faulted += ChannelClosed;
                    channel.Closed += ChannelClosed;
                    _factory = factory;
                    _service = service;
                }
                catch (Exception e)
                {
                    // A failed attempt aborts its own factory. _factory and _service keep the last
                    // ones that opened.
                    if (factory != null) factory.Abort();
                    WcfLogHelper.Error(this, e, "{6b1e2f0a-3c8d-4e7b-a5f1-2d9c8e4b7a30}");
                    return false;
                }
            }
            // Logged and raised outside the lock, so handlers may call Close or SyncOpen. After
            // Open, Connected comes on a timer thread.
            WcfLogHelper.Info(this, "Подключено к {0}.", _name);
            if (Connected != null) Connected(this, EventArgs.Empty);
            return true;
        }

        public void Open()
        {
            lock (_sync)
            {
                // The first tick runs at once, then every ReconnectInterval. A second Open does
                // nothing while the keeper runs.
                if (_keeper == null) _keeper = new Timer(KeepConnected, null, 0, ReconnectInterval);
            }
        }

        private void KeepConnected(object state)
        {
            // A pre-check without the lock; Connect checks again under it.
            if (!IsConnected) Connect(true);
        }

        private void ChannelClosed(object sender, EventArgs e)
        {
            var channel = (ICommunicationObject)sender;
            // Both are unhooked first, so a fault followed by the Closed that Abort raises reports
            // only one Disconnected.
            channel.Faulted -= ChannelClosed;
            channel.Closed -= ChannelClosed;
            // A faulted channel can only be aborted, since Close would throw.
            if (channel.State == CommunicationState.Faulted) channel.Abort();
            WcfLogHelper.Info(this, "Отключено от {0}.", _name);
            if (Disconnected != null) Disconnected(this, EventArgs.Empty);
        }

        public void Close()
        {
            lock (_sync)
            {
                if (_keeper != null)
                {
                    _keeper.Dispose();
                    _keeper = null;
                }
                if (_factory == null) return;
                try
                {
                    _factory.Close();
                }
                catch (Exception)
                {
                    // Close throws on a faulted factory, and Abort then tears it down.
                    _factory.Abort();
                }
            }
        }
    }
}
