using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Converter.Logger;
using Welnovel.Globals.GlobalCollection;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;
using Welnovel.Panel.Diagnostics;
using Welnovel.Panel.ModBus.ModBusParams;
using Welnovel.Panel.Manager.Helpers;
using Microsoft.Win32;
using File = System.IO.File;

namespace Welnovel.Panel.Manager
{
    using GlobalError = Welnovel.Panel.Diagnostics.GlobalError;
    /// <summary>
    /// One panel profile loaded from a .profile file: owns its Modbus slave, the slave id activity
    /// timer and the panel watchdog timer.
    /// </summary>
    public class Profile : NotifyPropertyChanged, IDisposable
    {
        private static readonly GlobalCollection ModBusGlobalCollection = new GlobalCollection("GlobalPanelModBusReconnect");
        private static readonly GlobalCollection SlaveIdsGlobalCollection = new GlobalCollection("SlaveIds");
        private int _releaseCount;
        private string _modBusSettings;
        private Timer _watchDog;
        private SlaveClient _modBus;
        public const string GlobalErrorPropertyName = "GlobalError";
        private GlobalError _globalError;
        /// <summary>
        /// Minutes; the setter keeps it at 0.2 or more.
        /// </summary>
        private double _watchDogTimeout = 0.2d;
        private Timer _panelWatchDogTimer;

        public Profile()
        {
            // Subscribes to a static collection, so Dispose must unsubscribe or the profile stays
            // reachable and keeps reacting.
            ModBusGlobalCollection.Changed += ModBusReconnect;
        }

        /// <summary>
        /// Runs every 3 seconds while a slave is attached; takes the slave id over when the process
        /// that held it is gone.
        /// </summary>
        private void CheckActivity(object state)
        {
            try
            {
                // After releasing the id on request, the next five ticks are skipped (about 15
                // seconds) so the requesting process has time to take it.
                if (_releaseCount > 0)
                {
                    EventsLogger.Info(this, "До запуска проверки активности SlaveId={0} осталось {1} тактов", ModBus.Settings.DeviceNumber, _releaseCount--);
                    return;
                }
                if(ModBus == null || !ModBus.IsModBusActive || ModBus.IsRegistered) return;
                if (!IsSlaveIdAlive())
                {
                    EventsLogger.Info(this, "Процесс, занимавший SlveId={0} не активен. Занимаю SlaveId={0}", ModBus.Settings.DeviceNumber);
                    // Clears the stale owner entry before reconnecting, so the new connection is
                    // not refused by the dead process's record.
                    SlaveIdsGlobalCollection[$"{ModBus.Settings.DeviceNumber}"] = null;
                    ModBus.Disconnect();
                    ModBus.Connect();
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{72C03DE3-FD6F-43B2-9481-68000C2F5F78}");
            }
        }

        /// <summary>
        /// True only when the id's recorded owner is a number matching a running process; missing
        /// or unparsable entries count as dead.
        /// </summary>
        private bool IsSlaveIdAlive()
        {
            var pid = SlaveIdsGlobalCollection[$"{ModBus?.Settings?.DeviceNumber}"];
            if (pid != null)
            {
                int processId;
                if (int.TryParse(pid, out processId))
                {
                    var process = Process.GetProcesses().FirstOrDefault(p => p.Id == processId);
                    return process != null && !process.HasExited;
                }
            }
            return false;
        }

        public string Id { get; set; }

        public string FileName { get; set; }

        public string ModBusSettings
        {
            get { return _modBusSettings; }
            set
            {
                _modBusSettings = value;
                try
                {
                    // Replacing ModBus through its setter unhooks events and the timer of any
                    // previous client.
                    ModBus = SlaveClientSerializer.Deserialize(ModBusSettings);
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{71F60829-B955-43EA-96B5-84CB56498DFB}");
                }
            }
        }

        [XmlIgnore]
        public SlaveClient ModBus
        {
            get { return _modBus; }
            private set
            {
                if (_modBus != null)
                {
                    _modBus.Connected -= ClientConnected;
                    foreach (var applicationCommandParam in _modBus.Cache.HoldingRegisters.OfType<ApplicationCommandParam>())
                    {
                        applicationCommandParam.OnOpen -= OnOpen;
                    }
                    if (_watchDog != null)
                    {
                        _watchDog.Dispose();
                    }
                }
                _modBus = value;
                if (value != null)
                {
                    _modBus.Connected += ClientConnected;
                    foreach (var applicationCommandParam in value.Cache.HoldingRegisters.OfType<ApplicationCommandParam>())
                    {
                        applicationCommandParam.OnOpen += OnOpen;
                    }
                    _watchDog = new Timer(CheckActivity);
                    // First check 3 seconds after the client is attached, then every 3 seconds.
                    _watchDog.Change(3000, 3000);
                }
            }
        }

        public void Init()
        {
            // Must run before ModBusSettings is set, as the error tracker is built from the same
            // InstrumentSettings.
            GlobalError = new GlobalError(InstrumentSettings, null, () => null, GlobalErrorNeedUpdate);
            ModBusSettings = InstrumentSettings["ModBus"];
            GlobalError.StartUpdate();
        }

        public void InitWatchDog()
        {
            if (WatchDog && _panelWatchDogTimer == null)
            {
                _panelWatchDogTimer = new Timer(RestartPanel);
                EventsLogger.Info(this, "WatchDog запущен ProfileId=" + ProfileId);
            }
        }

        /// <summary>
        /// Each tick pushes the single-shot restart further out; with the 0.2 minimum the panel is
        /// restarted after 12 seconds without a tick.
        /// </summary>
        public void WatchDogTick()
        {
            _panelWatchDogTimer?.Change((int)(WatchDogTimeout * 60 * 1000), 0);
        }

        public void StopPanelWatchDog()
        {
            _panelWatchDogTimer?.Dispose();
            _panelWatchDogTimer = null;
            EventsLogger.Info(this, "WatchDog остановлен ProfileId=" + ProfileId);
        }

        private void RestartPanel(object state)
        {
            // An empty entry means no panel is running for this profile, so nothing is restarted.
            var info = ProfileManager.Instance.ActiveProfileGlobalCollection[ProfileId];
            if (string.IsNullOrEmpty(info))
            {
                return;
            }
            var item = Serializer.DeserializeFromString<ActiveProfileInfo>(info);
            EventsLogger.Info(this, "Перезапуск профиля по событию Watchdog " + ProfileId);
            Process.GetProcesses().Where(p => p.Id == item.ProcessId)
                            .ProcessAll(proc =>
                            {
                                if (proc != null) proc.Kill();
                            }, null);

            Process process;
            OnOpen(out process);
        }

        private bool GlobalErrorNeedUpdate()
        {
            return !IsPanelProfileActive() && !IsSlaveIdAlive();
        }

        private void ClientConnected(SlaveClient sender, SlaveConnectedEventArgs e)
        {
            // The slave registers itself only when neither the panel nor another live process
            // holds this id.
            e.RegisterAutomatically = !IsPanelProfileActive() && !IsSlaveIdAlive();
        }

        /// <summary>
        /// The panel holds a global mutex named after ProfileId (ProfileManager); failing to take
        /// it within 1 ms means the panel is running. A mutex taken here is released at once.
        /// </summary>
        private bool IsPanelProfileActive()
        {   
            using (var mutex = new Mutex(false, @"Global\" + ProfileId))
            {
                if (!mutex.WaitOne(1)) return true;
                mutex.ReleaseMutex();
                return false;
            }
        }

        /// <summary>
        /// Returns 0 when a launch was attempted and 51 when the panel path is missing; the value
        /// is handed back through the open command register.
        /// </summary>
        internal byte OnOpen(out Process process)
        {
            try
            {
                var path = GetPanelFileName();

                process = null;
                if (string.IsNullOrEmpty(path))
                {
                    return 51;
                }
                if (!File.Exists(path))
                {
                    return 51;
                }
                // The panel starts for this profile and skips its login screen.
                var param = string.Format("Profile={0}", ProfileId) + " /NoLogin";
                try
                {
                    process = LaunchHelper.Run(path, param);
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{335BB827-439A-4E6E-B0DC-2DF00E300CAF}");
                }
                return 0;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{4AE96039-5A6B-4E05-B3C2-E8E580FDF544}");
            }
            process = null;
            return 51;
        }

        internal byte OnOpen()
        {
            Process process;
            return OnOpen(out process);
        }

        private static string GetPanelFileName()
        {
            try
            {
                var key = Registry.LocalMachine.OpenSubKey(@"Software\Welnovel\CrystallPanels2");
                if (key != null)
                {
                    return key.GetValue("Path") as string;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Handles the cross-process slave id handshake: release on request, reconnect when another
        /// process announces a release.
        /// </summary>
        private void ModBusReconnect(GlobalCollection sender, GlobalCollectionChangedEventArgs e)
        {
            var client = ModBus;
            if (client == null)
            {
                return;
            }
            switch (e.Index)
            {
                case "NeedModBusSlaveId":
                    {
                        try
                        {
                            int id = Convert.ToInt32(e.Value);
                            if (client.Settings.DeviceNumber != id || !client.IsRegistered)
                            {
                                return;
                            }
                            EventsLogger.Info(this, "Освобождаю SlaveId={0} по запросу", id);
                            // Sets the grace period before releasing, so CheckActivity does not
                            // take the id straight back.
                            _releaseCount = 5;
                            client.Release();
                            ModBusGlobalCollection["SvcModBusSlaveReleased"] = id.ToString();
                        }
                        catch (Exception ex)
                        {
                            EventsLogger.Error(this, ex, "{7C94C2FE-4626-43E8-9587-76A29D80D573}");
                        }
                        break;
                    }
                case "ModBusSlaveReleased":
                    {
                        try
                        {
                            int id = Convert.ToInt32(e.Value);
                            if (client.Settings.DeviceNumber != id)
                            {
                                return;
                            }
                            EventsLogger.Info(this, "Получено сообщение о том что освободился SlaveId={0}", id);
                            EventsLogger.Info(this, "Пытаюсь занять SlaveId={0}", id);
                            client.Disconnect();
                            client.Connect();
                        }
                        catch (Exception ex)
                        {
                            EventsLogger.Error(this, ex, "{A24121F1-1A8E-4107-A615-D90877F91DFD}");
                        }
                        break;
                    }
            }
        }

        public void Dispose()
        {
            StopPanelWatchDog();
            if (_watchDog != null)
            {
                _watchDog.Dispose();
            }
            ModBusGlobalCollection.Changed -= ModBusReconnect;
            if(GlobalError != null)
                GlobalError.Dispose();
            var client = ModBus;
            if (client != null)
            {
                client.Disconnect();
                foreach (var applicationCommandParam in client.Cache.HoldingRegisters.OfType<ApplicationCommandParam>())
                {
                    applicationCommandParam.OnOpen -= OnOpen;
                }
            }
        }

        [XmlIgnore]
        public GlobalError GlobalError
        {
            get { return _globalError; }
            set { SetProperty(ref _globalError, value, GlobalErrorPropertyName); }
        }


        private InstrumentSettings _instrumentSettings = new InstrumentSettings();

        public InstrumentSettings InstrumentSettings
        {
            get { return _instrumentSettings; }
            set { SetProperty(ref _instrumentSettings, value); }
        }

        public string ProfileId { get; set; }

        public bool WatchDog { get; set; }

        public double WatchDogTimeout
        {
            get { return _watchDogTimeout; }
            set { _watchDogTimeout = Math.Max(0.2, value); }
        }
    }
}
