// Stand-in for the power service's WCF contract (PowerServiceReference/Reference.cs), which the Panel's
// PowerMonitorHelper registers with at net.tcp://localhost:63240/Power/Service: it keeps the settings that
// clients set, sends each registered client the UPS status on registering and when the mains change
// (UpdateStatus), SettingsChanged when another client sets the settings, and ShutDown once the mains have been
// off for the settings' ShutdownTimeOut (seconds). The mains and the charge are UpsDevice's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;

namespace SystemPowerService
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PowerMonitor.Interfaces")]
    [Flags]
    public enum ChargeStatus
    {
        [EnumMember] High = 1,
        [EnumMember] Low = 2,
        [EnumMember] Critical = 4,
        [EnumMember] Charging = 8,
        [EnumMember] NoSystemBattery = 128,
        [EnumMember] Unknown = 255,
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PowerMonitor.Interfaces")]
    public enum Status
    {
        [EnumMember] Offline = 0,
        [EnumMember] Online = 1,
        [EnumMember] Unknown = 255,
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PowerMonitor")]
    public enum PowerDeviceType
    {
        [EnumMember] Standard = 0,
        [EnumMember] Ippon = 1,
        [EnumMember] Ermak = 2,
        [EnumMember] Rucelf = 3,
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PowerMonitor")]
    public class PowerItem
    {
        [DataMember] public Status Status { get; set; }
        [DataMember] public double Percents { get; set; }
        [DataMember] public TimeSpan LifeTimeRemaining { get; set; }
        [DataMember] public ChargeStatus ChargeStatus { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PowerMonitor")]
    public class PowerSettings
    {
        [DataMember] public double ShutdownTimeOut { get; set; }
        [DataMember] public PowerDeviceType DeviceType { get; set; }
        [DataMember] public ConnectionParameters ConnectionParameters { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PowerMonitor")]
    public class ConnectionParameters
    {
        [DataMember] public int ComPort { get; set; }
    }

    [ServiceContract(CallbackContract = typeof(IPowerServiceCallback))]
    public interface IPowerService
    {
        [OperationContract]
        void Register();

        [OperationContract]
        PowerSettings GetSettings();

        [OperationContract]
        void SetSettings(PowerSettings powerSettings);

        /// <summary>
        /// The callbacks are sent one way (Mono's duplex WCF cannot wait for a callback's reply); the replies
        /// that the client's contract still sends back arrive here and are dropped.
        /// </summary>
        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IPowerService/ShutDownResponse")]
        void ShutDownResponse();

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IPowerService/UpdateStatusResponse")]
        void UpdateStatusResponse();

        [OperationContract(IsOneWay = true, Action = "http://tempuri.org/IPowerService/SettingsChangedResponse")]
        void SettingsChangedResponse();
    }

    public interface IPowerServiceCallback
    {
        [OperationContract(IsOneWay = true)]
        void ShutDown();

        [OperationContract(IsOneWay = true)]
        void UpdateStatus(PowerItem powerItem);

        [OperationContract(IsOneWay = true)]
        void SettingsChanged();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class PowerService : IPowerService, IDisposable
    {
        public const int Port = 63240;

        private readonly UpsDevice _device;
        // Registered clients by session: Mono hands each call a callback channel object of its own.
        private readonly Dictionary<string, IPowerServiceCallback> _clients = new Dictionary<string, IPowerServiceCallback>();
        private readonly Timer _timer;
        private PowerSettings _settings = new PowerSettings { ShutdownTimeOut = 300, ConnectionParameters = new ConnectionParameters { ComPort = 1 } };
        private DateTime? _offSince;
        private bool _shutDownSent;

        public PowerService(UpsDevice device)
        {
            _device = device;
            _timer = new Timer(CheckShutDown, null, 200, 200);
        }

        public void Register()
        {
            var session = OperationContext.Current.SessionId;
            lock (_clients)
                _clients[session] = OperationContext.Current.GetCallbackChannel<IPowerServiceCallback>();
            var item = Status();
            Send(Clients(session, true), c => c.UpdateStatus(item));
        }

        public void ShutDownResponse()
        {
        }

        public void UpdateStatusResponse()
        {
        }

        public void SettingsChangedResponse()
        {
        }

        public PowerSettings GetSettings()
        {
            return _settings;
        }

        public void SetSettings(PowerSettings powerSettings)
        {
            _settings = powerSettings;
            Send(Clients(OperationContext.Current.SessionId, false), c => c.SettingsChanged());
        }

        /// <summary>
        /// Tells the clients of a switch of UpsDevice's mains and starts or stops counting the time off.
        /// </summary>
        public void MainsChanged()
        {
            lock (_clients)
            {
                if (_device.Line != UpsDevice.LineOffline)
                    _offSince = null;
                else if (_offSince == null)
                {
                    _offSince = DateTime.Now;
                    _shutDownSent = false;
                }
            }
            var item = Status();
            Send(Clients(null, false), c => c.UpdateStatus(item));
        }

        private PowerItem Status()
        {
            var percents = _device.LifePercent;
            var charge = percents < 5 ? ChargeStatus.Critical : percents < 33 ? ChargeStatus.Low : percents > 66 ? ChargeStatus.High : 0;
            var online = _device.Line == UpsDevice.LineOnline;
            if (online && percents < 100) charge |= ChargeStatus.Charging;
            return new PowerItem { Status = online ? SystemPowerService.Status.Online : SystemPowerService.Status.Offline, Percents = percents, ChargeStatus = charge };
        }

        private void CheckShutDown(object state)
        {
            lock (_clients)
            {
                if (_offSince == null || _shutDownSent || DateTime.Now - _offSince.Value < TimeSpan.FromSeconds(_settings.ShutdownTimeOut)) return;
                _shutDownSent = true;
            }
            Console.WriteLine("Mains off for {0} s: ShutDown.", _settings.ShutdownTimeOut);
            Send(Clients(null, false), c => c.ShutDown());
        }

        /// <summary>
        /// The registered clients: only the session's (only), or all but the session's.
        /// </summary>
        private KeyValuePair<string, IPowerServiceCallback>[] Clients(string session, bool only)
        {
            lock (_clients)
                return _clients.Where(client => client.Key == session == only).ToArray();
        }

        private void Send(IEnumerable<KeyValuePair<string, IPowerServiceCallback>> clients, Action<IPowerServiceCallback> call)
        {
            foreach (var client in clients)
            {
                try
                {
                    call(client.Value);
                }
                catch
                {
                    // A client that has gone is dropped.
                    lock (_clients) _clients.Remove(client.Key);
                }
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
