/*
 * Keeps a Modbus slave registered with a WCF service under its configured device number. Connect
 * opens a lazily created WcfClient only when the settings are enabled. The client's Connected
 * event starts a background thread that calls RegisterDevice until it succeeds or the link drops,
 * and stores an action that unregisters the same number. A change to any setting other than the
 * editor flag runs Disconnect and then Connect. Disconnect, Release and Dispose unregister only
 * while connected, and then clear IsRegistered and the stored action.
 */
namespace Welnovel.ModBus.Slave
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using System.Xml.Serialization;
    using Converter.Logger;
    using Helpers;
    using ModBusServiceReference;
    using Wcf;

    [Serializable]
    #pragma warning disable SA1402 // File may only contain a single type
    public class SlaveClient : ModBusNotifyPropertyChanged, IDisposable
    {
        #pragma warning disable SA1310 // Field names must not contain underscore
        /// <summary>
        /// Endpoint name handed to WcfClient, together with the cache, when the client is first
        /// created.
        /// </summary>
        private const string ServerEndpointName = "ModBusService";

        /// <summary>
        /// Braced GUID that tells this instance apart when registering and unregistering the same
        /// device number.
        /// </summary>
        private readonly string _id = Guid.NewGuid().ToString("B");

        /// <summary>
        /// Unregisters the device number that was last registered; null when nothing was registered.
        /// </summary>
        private Action _unRegisterDevice;

        /// <summary>
        /// The constructor replaces this object through the Settings setter, which unhooks it, so
        /// it is never watched for changes.
        /// </summary>
        private Settings _settings = new Settings();

        /// <summary>
        /// Handed to the WcfClient when the client is created, so assigning Cache later does not
        /// change the object that client already holds; Dispose still disposes the registers of
        /// whichever Cache is current.
        /// </summary>
        private Cache _cache = new Cache();

        public SlaveClient()
        {
            // Fresh settings are disabled, so the Connect call below returns without opening
            // anything.
            Settings = new Settings();

            Connect();
        }

        /// <summary>
        /// Overwritten each time a connection comes up, so Release can only abort the most recently
        /// started loop.
        /// </summary>
        private Thread _guardianThread;

        /// <summary>
        /// Retries registration about once a second until it succeeds or the connection drops.
        /// </summary>
        private void GuardRegistration()
        {
            // Disconnecting ends the loop through either condition, because the Disconnected
            // handler also clears IsRegistered; for example, a false result is logged, then the
            // loop sleeps one second and tries again.
            while (_wcfClient.IsConnected && !IsRegistered)
            {
                try
                {
                    // Read once per attempt and captured by the unregister action, so after a
                    // settings change the number that was actually registered is still the one
                    // removed.
                    var deviceNumber = Settings.DeviceNumber;
                    IsRegistered = _wcfClient.Service.RegisterDevice(deviceNumber, _id);
                    if (IsRegistered)
                    {
                        _unRegisterDevice = () =>
                        {
                            _wcfClient.Service.UnRegisterDevice(deviceNumber, _id);
                            EventsLogger.Info(this, string.Format("Удалена регистрация SlaveId = {0}", deviceNumber));
                        };
                    }

                    EventsLogger.Info(
                        this,
                        string.Format(
                            "{0} попытка регистрации SlaveId = {1}.",
                            IsRegistered ? "Удачная" : "Неудачная",
                            deviceNumber));
                    // Also runs after a successful attempt; the loop then exits because
                    // IsRegistered is true.
                    Thread.Sleep(1000);
                }
                catch (Exception e)
                {
                    // An exception skips the sleep, so a failing call is retried at once.
                    EventsLogger.Error(this, e, "{4dfe8083-12df-47cb-a97c-314bf096fbeb}");
                }
            }
        }

        private WcfClient<IModBusService, IModBusServiceCallback, Cache> _wcfClient;

        private void CreateWcfClient()
        {
            // Disconnect closes the client but keeps the instance, so Connect reopens the same
            // object and the two event handlers below are attached only once.
            if (_wcfClient != null)
            {
                return;
            }

            _wcfClient = new WcfClient<IModBusService, IModBusServiceCallback, Cache>(
                _cache,
                ServerEndpointName);

            _wcfClient.Connected += WcfClientConnected;
            _wcfClient.Disconnected += WcfClientDisconnected;
        }

        public Settings Settings
        {
            get => _settings;
            set
            {
                // Moves the change handler from the old object to the new one, so only the current
                // settings trigger reconnects.
                if (_settings != null)
                {
                    _settings.PropertyChanged -= SettingsChanged;
                }

                SetProperty(ref _settings, value);
                if (_settings != null)
                {
                    _settings.PropertyChanged += SettingsChanged;
                }
            }
        }

        private void SettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every other property change reconnects, including IsEnabled; turning it off leaves
            // the client closed because Connect then returns early.
            if (e.PropertyName == Settings.EditorActivePropertyName)
            {
                return;
            }

            // Reconnecting registers again under the new device number.
            Disconnect();
            Connect();
        }

        public Cache Cache
        {
            get => _cache;
            set => SetProperty(ref _cache, value);
        }

        private bool _isRegistered;

        [XmlIgnore]
        public bool IsRegistered
        {
            get => _isRegistered;

            // RegistrationChanged fires only when the value really changes.
            private set
            {
                if (SetProperty(ref _isRegistered, value))
                {
                    RaiseRegistrationChanged(value);
                }
            }
        }

        [method: SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Стреляем в ногу")]
        public event Action<SlaveClient, bool> RegistrationChanged;

        /// <summary>
        /// Stays false until Connect has run with enabled settings, because the client is only
        /// created there.
        /// </summary>
        public bool IsModBusActive => _wcfClient != null && _wcfClient.IsConnected;

        private void WcfClientDisconnected(object sender, EventArgs e)
        {
            try
            {
                RaisePropertyChanged(nameof(IsModBusActive));
                // Also raises RegistrationChanged(false) if the slave was registered, through the
                // setter.
                IsRegistered = false;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{4226DFE9-77E1-4DCC-9143-23EED7E996FD}");
            }
        }

        private void WcfClientConnected(object sender, EventArgs e)
        {
            try
            {
                RaisePropertyChanged(nameof(IsModBusActive));

                var eventArgs = new SlaveConnectedEventArgs();

                // Handlers run synchronously here, before any registration attempt, and may change
                // eventArgs.
                RaiseConnected(eventArgs);

                // A Connected handler can set RegisterAutomatically to false to skip the
                // registration loop.
                if (!eventArgs.RegisterAutomatically)
                {
                    return;
                }

                // A background thread does not keep the process alive on exit.
                _guardianThread = new Thread(GuardRegistration)
                {
                    IsBackground = true
                };

                _guardianThread.Start();
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{7C46CA90-ED72-4B8D-B515-6B8D525CBBFC}");
            }
        }

        public void Connect()
        {
            // Connect, Disconnect and Release share this lock on the instance; GuardRegistration
            // and the WCF event handlers do not take it.
            lock (this)
            {
                // Disabled settings leave the client unconnected.
                if (!Settings.IsEnabled)
                {
                    return;
                }

                CreateWcfClient();
                // Registration does not happen here; it starts only when WcfClient raises
                // Connected and the handler starts the guardian thread.
                _wcfClient.Open();
            }
        }

        public void Release()
        {
            lock (this)
            {
                try
                {
                    // A null thread throws here and is logged; unregistering still goes ahead.
                    _guardianThread.Abort();
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{253b59d0-5b58-42e6-8636-6ef0f72d91bb}");
                }

                try
                {
                    if (_wcfClient == null)
                    {
                        return;
                    }

                    // Unregistering is only tried while connected; the flag is cleared either way.
                    if (_wcfClient.IsConnected)
                    {
                        // Runs the stored action, which unregisters the number captured at
                        // registration rather than the current Settings value.
                        _unRegisterDevice?.Invoke();
                    }

                    // Unlike Disconnect, Release leaves the WCF client open.
                    IsRegistered = false;
                    _unRegisterDevice = null;
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{70E72157-C38C-4C00-AD15-A6819FAAC1FE}");
                }
            }
        }

        public void Disconnect()
        {
            lock (this)
            {
                try
                {
                    if (_wcfClient == null)
                    {
                        return;
                    }

                    if (_wcfClient.IsConnected)
                    {
                        _unRegisterDevice?.Invoke();
                    }

                    // Closes the client and keeps the instance, so a later Connect reopens the
                    // same client.
                    _wcfClient.Close();
                    IsRegistered = false;
                    _unRegisterDevice = null;

                    // Lets bindings re-read IsModBusActive after the close.
                    RaisePropertyChanged(nameof(IsModBusActive));
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{01232BFD-AD7F-47F0-B686-9252EAE4A228}");
                }
            }
        }

        [method: SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Стреляем в ногу")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Стреляем в ногу")]
        protected virtual void RaiseRegistrationChanged(bool isRegistered) => RegistrationChanged?.Invoke(this, isRegistered);

        [method: SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Стреляем в ногу")]
        public event SlaveConnectedEventHandler Connected;

        public void Dispose()
        {
            // Disconnect logs its own exceptions, so the registers are disposed even when
            // unregistering or closing fails.
            Disconnect();
            // Disposes every parameter after disconnecting.
            Cache.HoldingRegisters.Concat(Cache.InputRegisters).ProcessAll(r => r.Dispose());
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Стреляем в ногу")]
        protected virtual void RaiseConnected(SlaveConnectedEventArgs e) => Connected?.Invoke(this, e);
    }
}
