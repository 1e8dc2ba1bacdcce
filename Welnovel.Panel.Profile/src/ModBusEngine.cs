/*
 * Exposes an instrument profile as a Modbus slave and carries out the commands that arrive through
 * it. The constructor builds the slave client from the profile's "ModBus" settings, connects it
 * and subscribes to instrument events. Panel registers in the slave cache are bound to instrument
 * parameters by id when the instrument connects or its parameter collection changes, and are
 * unbound on disconnect. Most command methods log the request, call into the instrument, scheduler
 * or application, and turn exceptions into a false result. SetMode passes a mode to the instrument
 * in the background and counts per channel each transfer the instrument confirms.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Project;
using Welnovel.Converter.Logger;
using Welnovel.Globals.GlobalCollection;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.ModBus;
using Welnovel.Panel.ModBus.Helper;
using Welnovel.Panel.ModBus.Interfaces;
using Welnovel.Panel.ModBus.ModBusParams;
using Welnovel.Panel.Profile.Helpers;
using Welnovel.Panel.Session.Helpers;
using Welnovel.Panel.TaskManager;
using Welnovel.Panel.TaskManager.Helpers;
using Param = Welnovel.Panel.Common.Param;

namespace Welnovel.Panel.Profile
{
    /// <summary>
    /// Двигатель модбаса
    /// </summary>
    public class ModBusEngine : NotifyPropertyChanged, IDisposable, IModBusCommandExecutor, IModBusInformer
    {
        #region Fields

        /// <summary>
        /// Shared by every engine in the process. It maps a slave device number, as a string, to
        /// the id of the process holding that registration. Unregistering sets the entry to null.
        /// </summary>
        private static readonly GlobalCollection SlaveIdsGlobalCollection =
            new GlobalCollection("SlaveIds");

        private readonly SlaveClient _modBus;
        private readonly IInstrument2 _instrument;
        private readonly Profile _profile;
        /// <summary>
        /// Holds one counter per start channel, indexed directly by the channel number in SetMode,
        /// so only channels 0 to 9 have a slot. ModeCounts returns this array itself, so callers
        /// see later increments.
        /// </summary>
        private readonly ushort[] _modeCounts = new ushort[10];
        /// <summary>
        /// How long SetMode's background work waits for the instrument to confirm the mode transfer
        /// before it gives up without counting it.
        /// </summary>
        private static readonly TimeSpan _transferModeTimeOut = TimeSpan.FromSeconds(15);
        /// <summary>
        /// Becomes true only in AllParametersLoaded while the instrument is connected. It becomes
        /// false on disconnect.
        /// </summary>
        private bool _readyToWork;

        #endregion

        #region .ctor

        public ModBusEngine(IInstrument2 instrument, Profile profile)
        {
            // The handler is attached before Connect is called, so a registration change raised
            // during the connect is also recorded.
            _modBus = SlaveClientSerializer.Deserialize(profile.InstrumentSettings["ModBus"]);
            _modBus.RegistrationChanged += ModBusRegistrationChanged;
            _modBus.Connect();

            instrument.ConnectedStateChanged += ConnectionStateChanged;
            instrument.AllParametersLoaded += AllParametersLoaded;
            instrument.Stopped += InstrumentStopped;

            _instrument = instrument;
            _profile = profile;

            // When the instrument has no parameter collection, only that subscription is skipped.
            // The instrument, the profile and the other handlers are already set.
            if (instrument.Params == null)
                return;

            instrument.Params.CollectionChanged += ParamsCollectionChanged;
        }

        #endregion

        private void InstrumentStopped(object instrument, InstrumentMultiStartEventArgs e)
        {
        }

        private void ModBusRegistrationChanged(SlaveClient client, bool isRegistered)
        {
            // The write to the shared collection runs on a queued work item, not on the thread
            // that raised the event. For example, if device 3 registers in process 1234, the key
            // "3" is set to "1234"; after unregistering, the key is set to null.
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                SlaveIdsGlobalCollection[_modBus.Settings.DeviceNumber.ToString()] =
                    isRegistered ? Process.GetCurrentProcess().Id.ToString() : null;
            });
        }

        private void AllParametersLoaded(IInstrument instrument)
        {
            // Snapshots the connection state at the moment loading finishes. If the instrument
            // dropped before this point, the engine stays not ready.
            ReadyToWork = IsConnected;
        }

        /// <summary>
        /// Removed parameters are unbound from matching registers before added ones are bound, so a
        /// Replace that reuses an id ends with the register bound to the new parameter.
        /// </summary>
        private void ParamsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                var @params = e.OldItems.OfType<Param>().ToArray();
                RemoveModBusParams(@params);
            }

            if (e.NewItems != null)
            {
                var @params = e.NewItems.OfType<Param>().ToArray();
                AddModBusParams(@params);
            }
        }

        /// <summary>
        /// For each parameter, every holding and input register whose ParamId converts via ToId to
        /// that parameter's Id is pointed at it. Several registers may share one parameter, and
        /// registers with no ParamId are skipped. Nothing happens when there is no slave client.
        /// </summary>
        private void AddModBusParams(System.Collections.Generic.IEnumerable<Param> pms)
        {
            if (ModBus == null)
                return;

            foreach (var param in pms)
            {
                var param1 = param;
                // The local copy is what the filter and assignment lambdas capture for this pass
                // of the loop.
                ModBus.Cache.HoldingRegisters.OfType<ModBusPanelParam>().Where(p => p.ParamId != null && p.ParamId.ToId() == param1.Id).ProcessAll(p => p.Param = param1);
                ModBus.Cache.InputRegisters.OfType<ModBusPanelParam>().Where(p => p.ParamId != null && p.ParamId.ToId() == param1.Id).ProcessAll(p => p.Param = param1);
            }
        }

        /// <summary>
        /// Mirrors AddModBusParams but clears Param on the matching registers. ParamId is left in
        /// place, so a later add with the same id binds the register again.
        /// </summary>
        private void RemoveModBusParams(System.Collections.Generic.IEnumerable<Param> pms)
        {
            if (ModBus == null)
                return;

            foreach (var param in pms)
            {
                var param1 = param;
                ModBus.Cache.HoldingRegisters.OfType<ModBusPanelParam>().Where(p => p.ParamId != null && p.ParamId.ToId() == param1.Id).ProcessAll(p => p.Param = null);
                ModBus.Cache.InputRegisters.OfType<ModBusPanelParam>().Where(p => p.ParamId != null && p.ParamId.ToId() == param1.Id).ProcessAll(p => p.Param = null);
            }
        }

        /// <summary>
        /// A sender that is not an IInstrument is ignored completely, including the IsConnected
        /// notification.
        /// </summary>
        private void ConnectionStateChanged(object sender, EventArgs e)
        {
            var instrument = sender as IInstrument;

            if (instrument == null)
                return;

            if (instrument.IsConnected)
            {
                // On connect, all current parameters are bound and the finder is given a lookup
                // into the instrument's parameters by string key. ReadyToWork is not raised here;
                // it waits for AllParametersLoaded.
                AddModBusParams(instrument.Params.ToArray());
                ModBusParamFinder.Init(s => _instrument.Params[s]);
            }
            else
            {
                // On disconnect, every panel register in both tables is unbound, whatever its id,
                // and the engine is marked not ready.
                ReadyToWork = false;
                ModBus.Cache.InputRegisters.OfType<ModBusPanelParam>().ProcessAll(p => p.Param = null);
                ModBus.Cache.HoldingRegisters.OfType<ModBusPanelParam>().ProcessAll(p => p.Param = null);
            }
            // IsConnected has no field of its own and reads the instrument, so the change is
            // announced here by hand.
            RaisePropertyChanged("IsConnected");
        }

        #region Properties

        public SlaveClient ModBus
        {
            get { return _modBus; }
        }

        #endregion

        #region Methods

        public void Dispose()
        {
            // The shared static SlaveIds collection is kept for the life of the process, so later
            // engines and the queued unregistration write can still use it.
            _modBus.Disconnect();

            _instrument.ConnectedStateChanged -= ConnectionStateChanged;
            _instrument.Params.CollectionChanged -= ParamsCollectionChanged;
            _instrument.AllParametersLoaded -= AllParametersLoaded;
            _instrument.Stopped -= InstrumentStopped;
        }

        #endregion

        #region Commands

        #region IModBusCommandExecutor

        /// <summary>
        /// Ignores the session id and always reports success.
        /// </summary>
        public bool Connect(string sessionId)
        {
            return true;
        }

        /// <summary>
        /// Disconnects through the ProfileManager singleton. Any exception is logged under its own
        /// id and reported as false.
        /// </summary>
        public bool Disconnect()
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды Disconnect");
                ProfileManager.Instance.Disconnect();
                EventsLogger.Info(this, "Команда Disconnect выполнена");
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{D08FF7F1-4286-40F8-9973-3552C55945E6}");
                return false;
            }
            return true;
        }

        public bool Close()
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды Close");
                // Returns false, without the completion log, when there is no application object
                // or it declines to close.
                if (AppHelper.App == null || !AppHelper.App.Close())
                    return false;
                EventsLogger.Info(this, "Команда Close выполнена");
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{E48AE7E6-033C-44DA-A302-B4199C1246D2}");
                return false;
            }
            return true;
        }

        public bool Show()
        {
            try
            {
                // False when there is no application object; otherwise whatever Show reports.
                return AppHelper.App != null && AppHelper.App.Show();
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{521FD430-7DFF-423D-AA61-EEA9AADB867E}");
                return false;
            }
        }

        public bool Restart()
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды перезапуск приложения.");
                // Same pattern as Close: no application, or a refused restart, gives false.
                if (AppHelper.App == null || !AppHelper.App.Restart())
                    return false;
                EventsLogger.Info(this, "Команда перезапуск приложения выполнена.");
                return true;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{521FD430-7DFF-423D-AA61-EEA9AADB867E}");
            }
            return false;
        }

        public bool StartAnalysis(int channel)
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды StartAnalysis по каналу {0}", channel);

                // Start runs on the caller's thread, so an exception it throws is caught here and
                // gives false.
                _instrument.Start(channel);

                EventsLogger.Info(this, "Команда StartAnalysis по каналу {0} выполнена", channel);
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{5E8365B8-C845-4CB0-9E37-489A23F0468D}");
                return false;
            }
            return true;
        }

        public bool StopAnalysis(int channel)
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды StopAnalysis по каналу {0}", channel);

                _instrument.Stop(channel);

                EventsLogger.Info(this, "Команда StopAnalysis по каналу {0} выполнена", channel);
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{C2AEAEBA-3087-45A0-ABF3-8AAA71F134AE}");
                return false;
            }
            return true;
        }

        public bool RunConfig()
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды RunConfig");

                // Only queues the work, so true means it was queued. An exception thrown later by
                // RunConfig does not reach this catch.
                PanelThreadHelper.QueueUserWorkItem(() => _instrument.RunConfig());

                EventsLogger.Info(this, "Команда RunConfig выполнена");
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{DDBCBBC6-096E-4D1F-A4AA-A0211020733F}");
                return false;
            }
            return true;
        }

        public bool RunMethod(int channel)
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды RunMethod");

                // Queued like RunConfig; the channel value is captured for the work item.
                PanelThreadHelper.QueueUserWorkItem(() => _instrument.RunMethod(channel));

                EventsLogger.Info(this, "Команда RunMethod выполнена");
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{9BFFBDEE-12E1-40A0-8B56-B29BDA36102D}");
                return false;
            }
            return true;
        }

        public bool SetMode(string modeFile, int startChannel)
        {
            EventsLogger.Info(this, "Выполнение команды SetMode {1} по каналу {0}", startChannel, modeFile);
            // The request is logged before this check. A null or empty name returns false before
            // any project is opened or the instrument is touched.
            if (string.IsNullOrEmpty(modeFile))
                return false;

            string mode = null;
            string method;

            // The method path is resolved through the project of the first session, so the profile
            // must have at least one session. The project is disposed right after the lookup.
            using (var project = ProjectManager.CreateProject(_profile.Sessions.Items[0].AnalyticProjectName))
                method = project.GetFullMethodName(modeFile);

            // When the resolved file does not exist, the instrument is not stopped and false is
            // returned.
            if (!File.Exists(method))
                return false;

            // The channel is stopped synchronously before returning true. The completion log that
            // follows is written before the mode is actually transferred.
            _instrument.Stop(startChannel);
            EventsLogger.Info(this, "Команда SetMode {1} по каналу {0} выполнена", startChannel, modeFile);

            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                // Records the resolved path as the last method, then extracts the mode XML from
                // the method package into mode.
                LastMethodHelper.Instance.LastMethod = method;
                IList<string> channels;
                Welnovel.Panel.TaskManager.Helpers.MethodHelper.GetChannels(
                    Welnovel.Panel.Analysing.Helpers.MethodHelper.GetMode(Welnovel.Panel.TaskManager.Helpers.MethodHelper.GetPackage(method), out mode),
                    out channels);
                // Sends the extracted mode XML to the instrument as an IPC mode.
                _instrument.SetModeXml(ModeType.Ipc, mode);

                // RunMethod returns wait handles indexed by channel. Only the start channel's
                // handle is waited on, for up to 15 seconds. On timeout, the event is logged and
                // the counter is left alone.
                if (!_instrument.RunMethod(startChannel)[startChannel].WaitOne(_transferModeTimeOut))
                {
                    EventsLogger.Info(this,
                        $"Передача режима не была подтверждена в течении {_transferModeTimeOut.TotalSeconds} с. Счётчик увеличкен не будет.");
                    return;
                }

                // Wraps at ushort.MaxValue. For example, 65534 + 1 = 65535, and 65535 % 65535 = 0,
                // so stored values range from 0 to 65534.
                _modeCounts[startChannel] = (ushort)((_modeCounts[startChannel] + 1) % ushort.MaxValue);
                EventsLogger.Info(this, $"Счётчик режимов увеличен. [{_modeCounts[startChannel]}]");

                // Raised from the worker thread after the increment, so listeners re-read the
                // shared array.
                RaisePropertyChanged("ModeCounts");
            });
            return true;
        }

        #endregion

        #region IModBusInformer

        public bool IsConnected
        {
            get { return _instrument.IsConnected; }
        }

        /// <summary>
        /// Готовность к работе
        /// </summary>
        public bool ReadyToWork
        {
            get { return _readyToWork; }
            private set { SetProperty(ref _readyToWork, value, "ReadyToWork"); }
        }

        public bool IsTaskManagerBusy
        {
            // True when any task manager is busy; false when the profile has none.
            get { return _profile.TaskManagers.Any(tm => tm.IsBusy); }
        }

        public string[] Methods
        {
            get
            {
                // Opens the first session's project on each read. Project methods and favorite
                // methods are joined, so a name in both lists appears twice, then the result is
                // sorted.
                using (var project = ProjectManager.CreateProject(_profile.Sessions.Items[0].AnalyticProjectName))
                    return project.Methods.Concat(FavoritesMethods.Methods.Items).Sort().ToArray();
            }
        }

        public ushort[] ModeCounts
        {
            get { return _modeCounts; }
        }

        #endregion

        #region

        public bool StartPlan(string fileName)
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды StartPlan {0}", fileName);

                // With a DCM scheduler type, the profile's SchedulerManager is used. Otherwise the
                // first task manager is used if it is an IScheduler. No task managers, or one that
                // is not a scheduler, gives null and so false.
                var scheduler = _profile.SchedulerType != SchedulerType.DCM
                                    ? _profile.TaskManagers.FirstOrDefault() as IScheduler
                                    : _profile.SchedulerManager;

                if (scheduler == null)
                    return false;

                // A busy scheduler refuses the plan. Otherwise the scheduler is stopped, the file
                // is loaded and it is started again, in that order.
                if (scheduler.IsBusy)
                    return false;

                scheduler.Stop();
                scheduler.Load(fileName);
                scheduler.Start(false);

                EventsLogger.Info(this, "Команда StartPlan {0} выполнена", fileName);
                return true;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{AA137357-A0A4-4CF7-92F4-133DE2BE3A81}");
                return false;
            }
        }

        public bool StopPlan()
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды StopPlan");

                var scheduler = _profile.SchedulerType != SchedulerType.DCM
                                    ? _profile.TaskManagers.FirstOrDefault() as IScheduler
                                    : _profile.SchedulerManager;

                // Unlike StartPlan, stopping does not check IsBusy.
                if (scheduler == null)
                    return false;
                scheduler.Stop();

                EventsLogger.Info(this, "Команда StopPlan выполнена");
                return true;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{AA137357-A0A4-4CF7-92F4-133DE2BE3A81}");
                return false;
            }
        }

        public bool PausePlan()
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды PausePlan");

                var scheduler = _profile.SchedulerType != SchedulerType.DCM
                                    ? _profile.TaskManagers.FirstOrDefault() as IScheduler
                                    : _profile.SchedulerManager;

                if (scheduler == null)
                    return false;
                // Pauses whichever scheduler the same selection rule picked.
                scheduler.Pause();

                EventsLogger.Info(this, "Команда PausePlan выполнена");
                return true;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{e8a8934c-bf26-4a16-a49b-38281d6370d2}");
                return false;
            }
        }

        public bool RepeatCurrentTask(int startChannel)
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды RepeatCurrentTask");

                var scheduler = _profile.SchedulerType != SchedulerType.DCM
                                    ? _profile.TaskManagers.FirstOrDefault() as IScheduler
                                    : _profile.SchedulerManager;
                if (scheduler == null)
                    return false;
                // Repeats the current task on the given start channel of the selected scheduler.
                scheduler.RepeatCurrentTask(startChannel);

                EventsLogger.Info(this, "Команда RepeatCurrentTask выполнена");
                return true;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{2c7bac7d-8d91-4d77-9660-6dab310dc285}");
                return false;
            }
        }

        public bool SkipCurrentTask(int startChannel)
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды SkipCurrentTask");

                var scheduler = _profile.SchedulerType != SchedulerType.DCM
                                    ? _profile.TaskManagers.FirstOrDefault() as IScheduler
                                    : _profile.SchedulerManager;
                if (scheduler == null)
                    return false;

                // The scheduler's own answer is logged and returned, so false can mean a refusal
                // as well as an exception.
                var res = scheduler.SkipCurrentTask(startChannel);

                EventsLogger.Info(this, "Команда SkipCurrentTask " + (res ? "выполнена" : "не выполнена"));
                return res;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{B8079E87-866B-45C9-9C8A-EA780A481E83}");
                return false;
            }
        }

        public bool Reboot()
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды Reboot");

                // Reboot is possible only when the instrument implements IRebootSupport. Otherwise
                // the refusal is logged and false is returned.
                var rebootSupport = _instrument as IRebootSupport;
                if (rebootSupport == null)
                {
                    EventsLogger.Info(this, "Перезагрузка не поддерживается");
                    return false;
                }

                rebootSupport.Reboot();

                EventsLogger.Info(this, "Команда Reboot выполнена");
                return true;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{14672BAE-D3EC-4C54-9513-2C0AA5D1FE6D}");
                return false;
            }
        }

        public bool ShutDown()
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды ShutDown");

                var powerSupport = _instrument as IPowerSupport;
                if (powerSupport == null)
                {
                    EventsLogger.Info(this, "Выключение не поддерживается");
                    return false;
                }

                // Switches the instrument off as the scheduler's shutdown does; the instrument must
                // implement IPowerSupport, otherwise false is returned.
                powerSupport.SwitchOff(false);

                EventsLogger.Info(this, "Команда ShutDown выполнена");
                return true;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{894C5BDB-931C-4F36-A7AA-92434E3E5E14}");
                return false;
            }
        }

        public bool RunAnalytic()
        {
            try
            {
                // Refuses while not ready, that is, before all parameters have loaded on a
                // connected instrument.
                if (!ReadyToWork)
                {
                    EventsLogger.Info(this,
                        "Выполнение команды RunAnalytic не возможно. Не готов к работе.");
                    return false;
                }

                EventsLogger.Info(this, "Выполнение команды RunAnalytic");

                // Starts every session of the profile in order. An exception from one session
                // stops the rest from starting and gives false.
                _profile.Sessions.Items.ProcessAll(s => _profile.StartSession(s));

                EventsLogger.Info(this, "Команда RunAnalytic выполнена");
                return true;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{65C1CB1F-2031-4466-B26D-08D3F03C6586}");
            }
            return false;
        }

        public bool Cooling()
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды Cooling");

                // _instrument is assigned once in the constructor; the local copy is just checked
                // and used.
                var instrument = _instrument;
                if (instrument == null)
                    return false;

                instrument.Cooling();

                EventsLogger.Info(this, "Команда Cooling выполнена");
                return true;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{67ba2af9-f201-4183-ab14-bb90b243cc9f}");
                return false;
            }
        }

        public bool Ignition()
        {
            try
            {
                EventsLogger.Info(this, "Выполнение команды Ignition");

                var instrument = _instrument;
                if (instrument == null)
                    return false;

                // Same pattern as Cooling, calling Ignition on the instrument.
                instrument.Ignition();

                EventsLogger.Info(this, "Команда Ignition выполнена");
                return true;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{85754f64-be6e-4493-bc23-30a7f9729c82}");
                return false;
            }
        }

        public IScheduler GetScheduler()
        {
            // Returns the SchedulerManager of ProfileManager's active profile, not of this
            // engine's profile, whatever its scheduler type.
            return ProfileManager.Instance.ActiveProfile.SchedulerManager;
        }

        #endregion

        #endregion
    }
}
