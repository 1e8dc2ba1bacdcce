/*
 * Exposes the state of a power-supply service to the UI as one bindable object and powers the
 * workstation down when that service asks. A static instance is built on first use; its
 * constructor wires the service callbacks to handlers and opens the connection, and each
 * connection registers with the service. Status pushes fan out into bindable properties, while the
 * settings properties call the service on every access. A shutdown callback runs PowerOff on a
 * worker thread, which stops the active profile's work, switches off the instrument and the MSD,
 * then turns the computer off.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Profile;
using Welnovel.Panel.TaskManager;
using Welnovel.Panel.UI.Power;
using Welnovel.Panel.UI.PowerServiceReference;
using Welnovel.Panel.UI.Properties;
using Welnovel.Wcf;

namespace Welnovel.Panel.UI.Helpers
{
    internal class PowerMonitorHelper : NotifyPropertyChanged
    {
        /// <summary>
        /// Created during type initialization, so the first touch of Instance connects to the
        /// service.
        /// </summary>
        private static readonly PowerMonitorHelper _instance = new PowerMonitorHelper();

        private readonly WcfClientTcp<IPowerService, IPowerServiceCallback, PowerServiceClient>
            _client = new WcfClientTcp<IPowerService, IPowerServiceCallback, PowerServiceClient>(new PowerServiceClient(), "Power", 63240);

        private PowerMonitorHelper()
        {
            // Registration runs on every Connected event, so a reconnect registers for callbacks
            // again.
            _client.Connected += (sender, args) => _client.Service.Register();

            _client.Callback.OnShutDown += OnShutDown;
            _client.Callback.StatusUpdated += UpdateStatus;
            _client.Callback.OnTimeOutChanged += OnTimeOutChanged;
            _client.Connected += ClientConnected;
            // Both connect and disconnect re-raise IsConnected and PowerOffTimeOut, whose getters
            // depend on the connection state.
            _client.Disconnected += ClientConnected;
            // Opened after all subscriptions so they are in place when the connection comes up.
            _client.Open();
        }

        public static string PowerOffTimeOutPropertyName = "PowerOffTimeOut";

        /// <summary>
        /// The service reports a timeout change without a value, so only a notification is raised
        /// and bindings re-query PowerOffTimeOut.
        /// </summary>
        private void OnTimeOutChanged()
        {
            RaisePropertyChanged(PowerOffTimeOutPropertyName);
        }

        private void ClientConnected(object sender, EventArgs e)
        {
            RaisePropertyChanged(IsConnectedPropertyName, PowerOffTimeOutPropertyName);
        }

        public static PowerMonitorHelper Instance
        {
            get
            {
                return _instance;
            }
        }
        public bool IsConnected
        {
            get
            {
                // True only while the client is connected and the last reported charge status
                // carries neither the NoSystemBattery nor the Unknown flag.
                return _client.IsConnected && !ChargeStatus.HasFlag(ChargeStatus.NoSystemBattery) && !ChargeStatus.HasFlag(ChargeStatus.Unknown);
            }
        }

        private void OnShutDown()
        {
            // PowerOff runs on a worker thread; with an active profile it blocks for about ten
            // seconds, so the callback returns without waiting.
            PanelThreadHelper.QueueUserWorkItem(PowerOff);
        }

        /// <summary>
        /// Copies one status push from the service into the four bindable properties.
        /// </summary>
        private void UpdateStatus(PowerItem item)
        {
            Status = item.Status;
            // Whole percent with rounding, e.g. 87.6 becomes "88%".
            Percents = string.Format("{0:F0}%", item.Percents);
            LifeTime = item.LifeTimeRemaining;
            ChargeStatus = item.ChargeStatus;
        }

        public const string IsConnectedPropertyName = "IsConnected";
        public const string StatusPropertyName = "Status";
        private Status _status;
        public Status Status
        {
            get
            {
                return _status;
            }
            set
            {
                SetProperty(ref _status, value, StatusPropertyName);
            }
        }

        public const string PercentsPropertyName = "Percents";
        private string _percents;
        public string Percents
        {
            get
            {
                return _percents;
            }
            set
            {
                SetProperty(ref _percents, value, PercentsPropertyName);
            }
        }

        public const string LifeTimePropertyName = "LifeTime";
        private TimeSpan _lifeTime;
        public TimeSpan LifeTime
        {
            get
            {
                return _lifeTime;
            }
            set
            {
                SetProperty(ref _lifeTime, value, LifeTimePropertyName);
            }
        }

        public const string ChargeStatusPropertyName = "ChargeStatus";
        private ChargeStatus _chargeStatus;
        public ChargeStatus ChargeStatus
        {
            get
            {
                return _chargeStatus;
            }
            set
            {
                // Also raises IsConnected, since that getter reads ChargeStatus.
                SetProperty(ref _chargeStatus, value, ChargeStatusPropertyName, IsConnectedPropertyName);
            }
        }

        public void Init()
        {
            
        }

        /// <summary>
        /// PowerSync serializes PowerOff calls; the two flags persist for the process and mark
        /// commands already sent, so a repeated call does not resend them.
        /// </summary>
        private static readonly object PowerSync = new object();
        private static bool _instrumentPowerOff;
        private static bool _msdPowerOff;

        internal static void PowerOff()
        {
            // A second shutdown request waits here and then runs the sequence again, relying on
            // the flags to skip finished steps.
            lock (PowerSync)
            {
                try
                {
                    EventsLogger.Info(nameof(PowerMonitorHelper), "Пришла команда об отключении питания от бесперебойника. Всё останавливаем, охлаждаемся и выключаемся.");
                    PanelLog.ErrorMessage(Resources.PanelWindow_PowerOf);

                    var profile = ProfileManager.Instance.ActiveProfile;
                    // With no active profile there is nothing to stop, so the computer is shut
                    // down at once.
                    if (profile == null)
                    {
                        ShutdownComputer();
                        return;
                    }

                    // Task managers and the scheduler are stopped before any instrument commands
                    // are sent.
                    profile.TaskManagers.ProcessAll(tm => tm.Stop());
                    if (profile.SchedulerManager != null)
                    {
                        profile.SchedulerManager.Stop();    
                    }

                    if (profile.Instrument != null)
                    {
                        // Sent on the first call, and again on a later call if channel one's stage
                        // is not Off.
                        if (!_instrumentPowerOff || profile.Instrument.Stage[0] != InstrumentStage.Off)
                        {
                            // выключение хроматографа
                            try
                            {
                                EventsLogger.Info(nameof(PowerMonitorHelper), "Отправка команд хроматографу на охлаждение и отключение.");
                                profile.Instrument.Cooling();
                                var powerSupport = profile.Instrument as IPowerSupport;
                                if (powerSupport != null) powerSupport.SwitchOff(false);
                                EventsLogger.Info(nameof(PowerMonitorHelper), "Команды на охлаждение и отключение отправлены хроматографу.");
                                // Set only after both commands succeed; a failure leaves it false
                                // so the next call tries again.
                                _instrumentPowerOff = true;
                            }
                            catch (Exception e)
                            {
                                EventsLogger.Error(nameof(PowerMonitorHelper), e, "{5b0e61c6-1ae7-4f71-a5ba-86c7c3206051}");
                            }
                        }
                    }

                    // The two fixed 5-second pauses mean the computer goes down about 10 seconds
                    // after the task managers are stopped.
                    Thread.Sleep(5000);

                    var msdSupport = profile.Instrument as IMsdSupport;
                    // выключение МСД
                    if (msdSupport != null && msdSupport.IsMsdPresent && !_msdPowerOff)
                    {
                        try
                        {
                            EventsLogger.Info(nameof(PowerMonitorHelper), "Остановка МСД.");
                            msdSupport.MsdProcessor.StopMsd();
                            EventsLogger.Info(nameof(PowerMonitorHelper), "Остановка МСД команда отправлена.");
                            _msdPowerOff = true;
                        }
                        catch (Exception e)
                        {
                            EventsLogger.Error(nameof(PowerMonitorHelper), e, "{fba55869-05fe-4422-8086-e3e746968af0}");
                        }
                    }

                    Thread.Sleep(5000);

                    ShutdownComputer();
                }
                catch (Exception e)
                {
                    // An exception escaping the inner handlers is logged and ends the sequence at
                    // that point, so the steps after it, the shutdown included, do not run.
                    EventsLogger.Error(nameof(PowerMonitorHelper), e, "{5B5BD3B6-A6F7-49EC-AD67-757454CF8088}");
                }
            }
        }

        /// <summary>
        /// Runs the Windows shutdown command: -s shuts down, -f forces applications to close, -t 00
        /// sets no delay.
        /// </summary>
        private static void ShutdownComputer()
        {
            EventsLogger.Info(nameof(PowerMonitorHelper), "Выключаем компьютер");
            // выключение компьютера
            Process.Start("cmd", "/c shutdown -s -f -t 00");
        }

        /// <summary>
        /// Each get is a service call; when disconnected it returns NaN instead.
        /// </summary>
        public double PowerOffTimeOut
        {
            get
            {
                return _client.IsConnected ? _client.Service.GetSettings().ShutdownTimeOut : double.NaN;
            }
            set
            {
                // Read-modify-write of the whole settings object, changing only the timeout.
                if (_client.IsConnected)
                {
                    var settings = _client.Service.GetSettings();
                    settings.ShutdownTimeOut = value;
                    _client.Service.SetSettings(settings);
                }
                // Raised even when disconnected, so bindings re-read the getter and show NaN
                // instead of the value that was not stored.
                RaisePropertyChanged(PowerOffTimeOutPropertyName);
            }
        }

        public const string PowerDeviceTypePropertyName = "PowerDeviceType";
        public PowerDeviceType PowerDeviceType
        {
            get
            {
                // Falls back to PowerDeviceType.Standard when the client is not connected.
                return _client.IsConnected ? _client.Service.GetSettings().DeviceType : PowerDeviceType.Standard;
            }
            set
            {
                if (_client.IsConnected)
                {
                    var settings = _client.Service.GetSettings();
                    settings.DeviceType = value;
                    _client.Service.SetSettings(settings);
                }
                RaisePropertyChanged(PowerDeviceTypePropertyName);
            }
        }

        public const string PowerDeviceComPortPropertyName = "PowerDeviceComPort";
        public int PowerDeviceComPort
        {
            get
            {
                // Returns 0 when disconnected; setting the port writes back the full settings with
                // only ComPort changed.
                return _client.IsConnected ? _client.Service.GetSettings().ConnectionParameters.ComPort : 0;
            }
            set
            {
                if (_client.IsConnected)
                {
                    var settings = _client.Service.GetSettings();
                    settings.ConnectionParameters.ComPort = value;
                    _client.Service.SetSettings(settings);
                }
                RaisePropertyChanged(PowerDeviceComPortPropertyName);
            }
        }
    }
}
