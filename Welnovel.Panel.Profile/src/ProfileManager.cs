/*
 * Keeps the single in-memory list of panel profiles, loads it from profile files on first use and
 * writes each profile back to its own file whenever settings storage is requested. It tracks the
 * active profile: assigning ActiveProfile swaps the ModBus command executor and informer,
 * disconnects the ModBus of every other profile (or reconnects all when none is active) and posts
 * a "WorkPoint" token to a GlobalCollection. Two loops start in the constructor: one writes a
 * timestamped ActiveProfileInfo for the active watchdog profile every two seconds, the other
 * requests the active profile's slave id while its ModBus is active but unregistered.
 * ModBusReconnect reacts to those keys by releasing or reconnecting ModBus links. Connect holds a
 * named mutex per profile id until Disconnect disposes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Globals.GlobalCollection;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.ModBus.Helper;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Profile.Helpers;
using Welnovel.Panel.Profile.Properties;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.Session.Helpers;
using Welnovel.Panel.TaskManager;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;

namespace Welnovel.Panel.Profile
{
    [Serializable]
    public class ProfileManager : NotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Lock used only by Instance, so two threads asking at once cannot build two managers.
        /// </summary>
        private static readonly object Sync = new object();

        /// <summary>
        /// Для приложения калибровки жесткая привязка к указанному профилю 
        /// </summary>
        public static string SingleProfileId;

        #region private fields

        /// <summary>
        /// Backing field of ActiveProfile; null means no profile is connected, and only the setter
        /// writes it.
        /// </summary>
        private Profile _activeProfile;
        private static ProfileManager _instance;
        private bool _isSingleProfileMode;
        /// <summary>
        /// ModBus coordination keys: WatchModBus writes "NeedModBusSlaveId", RaiseModBusReconnect
        /// writes "WorkPoint", ModBusReconnect writes "ModBusSlaveReleased", and ModBusReconnect
        /// handles Changed for these keys plus "SvcModBusSlaveReleased".
        /// </summary>
        private readonly GlobalCollection _modBusGlobalCollection = new GlobalCollection("GlobalPanelModBusReconnect");
        /// <summary>
        /// Keyed by ProfileId; holds the serialized ActiveProfileInfo of the active profile and is
        /// set to null when that profile stops being active.
        /// </summary>
        private readonly GlobalCollection _activeProfileGlobalCollection = new GlobalCollection("ActiveProfiles");
        /// <summary>
        /// Replaced as a whole only by CommonDeserialize; everywhere else it is changed in place.
        /// </summary>
        private ObservableCollection<Profile> _profiles = new ObservableCollection<Profile>();
        private readonly Thread _watcherThread;

        #endregion

        #region ctor

        /// <summary>
        /// Private, so only Instance constructs it; construction loads the profiles and starts both
        /// background loops.
        /// </summary>
        private ProfileManager()
        {
            // The delegate yields null when there is no active profile, processor manager or
            // processor list; otherwise the sessions of its AnalysisProcessor processors.
            SessionsGetter.Register(() => ActiveProfile == null || ActiveProfile.AnalysisProcessorManager == null || ActiveProfile.AnalysisProcessorManager.Processors == null ? null : ActiveProfile.AnalysisProcessorManager.Processors.OfType<AnalysisProcessor>().Select(p => p.Session).OfType<object>().ToArray());
            // With no previous profile and an empty list, this only installs the dummy providers,
            // clears ProfileStorage and queues a "WorkPoint" post.
            ActiveProfile = null;
            _modBusGlobalCollection.Changed += ModBusReconnect;
            ModBusCommandExecutorProvider.CommandExecutor = new CommandExecutorDummy();
            AnalyticPathHelper.Init(new AnalyticPathConverter());
            // A single combined profiles file is converted into one file per profile and then
            // deleted. The per-profile files are read when that combined file is absent or cannot
            // be read (CommonDeserialize).
            if (File.Exists(ProfileFileNameHelper.ProfilesFileName))
            {
                CommonDeserialize(ProfileFileNameHelper.ProfilesFileName);
            }
            else
            {
                DiscreteDeserialize();
            }
            // Every storage request rewrites the profile files; the argument is ignored.
            StoreManager.NeedStoreSettings += StoreSettings;
            PanelThreadHelper.QueueUserWorkItem(WatchModBus);
            PanelThreadHelper.StartThread(() =>
            {
                while (true)
                {
                    try
                    {
                        var a = ActiveProfile;
                        // Heartbeats are written only for a profile with WatchDog set, and only
                        // while the collection reports IsActive.
                        if (a != null && a.WatchDog && _activeProfileGlobalCollection.IsActive)
                        {
                            try
                            {
                                // Example: every 2 s the entry under the active ProfileId is
                                // overwritten with the current local time and this process id, so
                                // a reader sees at most a few seconds' gap while the loop runs.
                                _activeProfileGlobalCollection[a.ProfileId] = Serializer.SerializeToStrig(new ActiveProfileInfo()
                                {
                                    LastTick = DateTime.Now,
                                    ProcessId = Process.GetCurrentProcess().Id
                                });
                            }
                            catch (Exception ex)
                            {
                                EventsLogger.Error(this, ex, "{01308B7A-9F97-4D23-B4C7-4344C31ABE8E}");
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        EventsLogger.Error(this, exception, "{927F18BC-1E3D-46C6-B7C4-6E135CF2D1FC}");
                    }
                    // Sleeps outside both try blocks, so a failing iteration still waits 2 s
                    // rather than spinning.
                    Thread.Sleep(2000);
                }
            }, name: "ActiveProfileTimeStamp");
        }

        #endregion

        /// <summary>
        /// Runs forever on a queued work item; the continue statements still pass through finally,
        /// so each pass, skipped or not, waits 1 s.
        /// </summary>
        private void WatchModBus()
        {
            while (true)
            {
                try
                {
                    var a = ActiveProfile;
                    if (a == null)
                        continue;
                    if (!a.ModBusEngine.ModBus.IsModBusActive)
                        continue;
                    if (a.ModBusEngine.ModBus.IsRegistered)
                        continue;
                    // Reached only when the active profile's ModBus is active but not registered;
                    // the device number is written as a decimal string, which ModBusReconnect
                    // turns back into an int.
                    EventsLogger.Info(this, "Нужно регистрация SlaveId={0}", ActiveProfile.ModBusEngine.ModBus.Settings.DeviceNumber);
                    _modBusGlobalCollection["NeedModBusSlaveId"] = ActiveProfile.ModBusEngine.ModBus.Settings.DeviceNumber.ToString();
                }
                finally
                {
                    Thread.Sleep(1000);
                }
            }
        }

        private void StoreSettings(object obj)
        {
            Serialize();
        }

        /// <summary>
        /// Dispatches on the changed key in e.Index; keys not listed here are ignored.
        /// </summary>
        private void ModBusReconnect(GlobalCollection sender, GlobalCollectionChangedEventArgs e)
        {
            switch (e.Index)
            {
                case "NeedModBusSlaveId":
                    try
                    {
                        // A non-numeric value throws here and is only logged by the catch below.
                        var devNum = Convert.ToInt32(e.Value);
                        // Example: if device 3 is registered by an inactive profile B, B releases
                        // it and "3" is posted under "ModBusSlaveReleased", which the release case
                        // below handles by reconnecting the active profile.
                        var p = Profiles.FirstOrDefault(l => l.ModBusEngine.ModBus.Settings.DeviceNumber == devNum && l.ModBusEngine.ModBus.IsRegistered);
                        if (p != null && p != ActiveProfile)
                        {
                            p.ModBusEngine.ModBus.Release();
                            _modBusGlobalCollection["ModBusSlaveReleased"] = devNum.ToString();
                        }
                        else
                        {
                            // Otherwise only the active profile using that number without
                            // registration is reconnected; an active profile already registered is
                            // left alone.
                            p = Profiles.FirstOrDefault(l => l.ModBusEngine.ModBus.Settings.DeviceNumber == devNum && l.ModBusEngine.ModBus.IsRegistered == false && l == ActiveProfile);
                            if (p != null)
                            {
                                p.ModBusEngine.ModBus.Disconnect();
                                p.ModBusEngine.ModBus.Connect();
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        EventsLogger.Error(this, exception, "{B0F8B2DF-A922-4530-81BD-03389CF4164E}");
                    }
                    break;
                // The value is just a fresh Guid acting as a change token; every active,
                // unregistered ModBus of the active profile, or of all profiles when none is
                // active, is reconnected, each in its own try so one failure does not stop the
                // rest.
                case "WorkPoint":
                    foreach (var mb in Profiles.Where(l => ActiveProfile == null || l == ActiveProfile).Select(i => i.ModBusEngine.ModBus).Where(mb => mb.IsModBusActive && mb.IsRegistered == false))
                    {
                        try
                        {
                            mb.Disconnect();
                            mb.Connect();
                        }
                        catch (Exception exception)
                        {
                            EventsLogger.Error(this, exception, "{CB541593-EB58-4E03-9B83-6DB36DA219A4}");
                        }
                    }
                    break;
                // Both release keys are handled alike: only the active profile with that slave id
                // and no registration reconnects, else nothing happens.
                case "SvcModBusSlaveReleased":
                case "ModBusSlaveReleased":
                    {
                        var slaveId = Convert.ToInt32(e.Value);
                        EventsLogger.Info(this, "Получили сообщение о том что отключился SlaveId={0}", slaveId);
                        var p = Profiles.FirstOrDefault(l => l.ModBusEngine.ModBus.Settings.DeviceNumber == slaveId && l.ModBusEngine.ModBus.IsRegistered == false && l == ActiveProfile);
                        if (p == null)
                        {
                            break;
                        }
                        EventsLogger.Info(this, "Перерег наступил SlaveId={0}", slaveId);
                        p.ModBusEngine.ModBus.Disconnect();
                        p.ModBusEngine.ModBus.Connect();
                    }
                    break;
            }
        }

        public ObservableCollection<Profile> Profiles
        {
            get { return _profiles; }
            private set { SetProperty(ref _profiles, value); }
        }

        /// <summary>
        /// Lazy singleton created under Sync; the first caller pays for file loading and thread
        /// start-up.
        /// </summary>
        public static ProfileManager Instance
        {
            get
            {
                lock (Sync)
                {
                    return _instance ?? (_instance = new ProfileManager());
                }
            }
        }

        /// <summary>
        /// Only the per-profile file form is ever written.
        /// </summary>
        private void Serialize()
        {
            DiscreteSerialize();
        }

        /// <summary>
        /// A missing file returns with Profiles unchanged; a readable one replaces the whole
        /// collection.
        /// </summary>
        public void CommonDeserialize(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return;
            }
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                try
                {
                    var prfls = Serializer.DeserializeFromStream<ObservableCollection<Profile>>(fs);
                    Profiles = prfls;
                }
                catch(Exception ex)
                {
                    EventsLogger.Error(this, ex, "{B0E029C2-D4D4-434F-92F2-F2F2F4ABBAFA}");
                    // The file is kept, and the per-profile files are read as when it is absent.
                    DiscreteDeserialize();
                    return;
                }
            }
            // Writes the per-profile files before deleting the combined file. If deserialization
            // failed, the combined file is kept, as its profiles were not read.
            DiscreteSerialize();
            try
            {
                // Delete errors are swallowed; a file left behind is found again on the next start
                // and converted once more.
                File.Delete(fileName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// For each profile: store its task managers, remove stale files for its id, then rewrite
        /// its file only when the serialized bytes hash differently from p.Hash.
        /// </summary>
        private void DiscreteSerialize()
        {
            // Runs before writing so renamed profiles are saved under their new names.
            NormalizeNames(Profiles);
            // Iterates a snapshot, so changes to Profiles during the loop cannot break
            // enumeration.
            foreach (var p in Profiles.ToArray())
            {
                try
                {
                    p.StoreTaskManagers();
                    ClearDuplicates(p);
                    using (var fs = new FileStream(ProfileFileNameHelper.GetProfileFileName(p), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
                    {
                        using (var ms = new MemoryStream())
                        {
                            Serializer.SerializeToStream(p, ms);
                            var hash = HashHelper.CalcHash(ms);
                            // An unchanged hash leaves the file untouched.
                            if (!hash.SequenceEqual(p.Hash))
                            {
                                p.Hash = hash;
                                // OpenOrCreate keeps old content, so the file is truncated first;
                                // otherwise a shorter payload would leave trailing bytes from the
                                // previous one.
                                fs.SetLength(0);
                                ms.CopyTo(fs);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure for one profile is logged and the loop moves on to the next.
                    EventsLogger.Error(this, ex, "{CD58EA0A-420A-4463-9D64-E37EE8A0EEC4}");
                }
            }
        }

        /// <summary>
        /// In each group of equal names the first keeps its name; later ones get "(n)", starting at
        /// their index and increasing until unused. Example: three "A" plus an existing "A(1)"
        /// become "A", "A(2)", "A(3)".
        /// </summary>
        private void NormalizeNames(ICollection<Profile> profiles)
        {
            foreach (var group in profiles.GroupBy(p => p.Name).Where(g => g.Count() > 1).Select(g => g.ToArray()))
            {
                for (var j = 0; j < group.Length; j++)
                {
                    if (j != 0)
                    {
                        var n = j;
                        while (profiles.Any(p => p.Name == string.Format("{0}({1})", group[j].Name, n)))
                        {
                            ++n;
                        }
                        group[j].Name = string.Format("{0}({1})", group[j].Name, n);
                    }
                }
            }
        }

        private static void ClearDuplicates(Profile profile)
        {
            foreach (var file in Directory.EnumerateFiles(ProfileFileNameHelper.ProfilesFolder, "*." + ProfileFileNameHelper.GetProfileFileId(profile) + ".profile").Where(p => !string.Equals(p, ProfileFileNameHelper.GetProfileFileName(profile))))
            {
                try
                {
                    File.Delete(file);
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Clears Profiles and loads every "*.profile" file. When SingleProfileId parses as a Guid,
        /// only paths containing it in 32-digit "N" form, compared case-insensitively, load; an
        /// empty or unparseable id loads all.
        /// </summary>
        private void DiscreteDeserialize()
        {
            try
            {
                Profiles.Clear();
                foreach (var pp in Directory.GetFiles(ProfileFileNameHelper.ProfilesFolder, "*.profile"))
                {
                    Guid id;
                    if (string.IsNullOrEmpty(SingleProfileId) || !Guid.TryParse(SingleProfileId, out id) || pp.IndexOf(id.ToString("N"), StringComparison.InvariantCultureIgnoreCase) >= 0)
                    {
                        try
                        {
                            using (var fs = new FileStream(pp, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                var pr = Serializer.DeserializeFromStream<Profile>(fs);
                                Profiles.Add(pr);
                                // Storing the hash lets DiscreteSerialize compare against what was
                                // read.
                                pr.Hash = HashHelper.CalcHash(fs);
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            EventsLogger.Debug(this, "Ошибка загрузки профиля " + pp);
                        }
                        catch (Exception ex)
                        {
                            EventsLogger.Error(this, ex, "{41AF8C5D-D930-4CDC-97D9-31CE126BF01A}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{AA7D861A-7BC6-4965-BDF8-ABA2E9CF92DB}");
            }
        }

        #region events

        public event EventHandler OnConnect;
        public event EventHandler OnDisconnect;

        /// <summary>
        /// Copies the delegate first so an unsubscribe between the null check and the call cannot
        /// null it.
        /// </summary>
        protected virtual void RaiseOnConnect()
        {
            var a = OnConnect;
            if (a != null)
            {
                a(this, EventArgs.Empty);
            }
        }

        protected virtual void RaiseOnDisconnect()
        {
            var a = OnDisconnect;
            if (a != null)
            {
                a(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Excluded from XML serialization along with ActiveProfile.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsSingleProfileMode
        {
            get { return _isSingleProfileMode; }
            set { SetProperty(ref _isSingleProfileMode, value); }
        }

        /// <summary>
        /// Order: stop the old GlobalError updates and clear its heartbeat entry, publish to
        /// ProfileStorage, swap ModBus providers, connect or disconnect other ModBus links, post
        /// "WorkPoint", store the field, then start the new GlobalError updates. Assigning the same
        /// profile again runs every step.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Profile ActiveProfile
        {
            get { return _activeProfile; }
            set
            {
                if (_activeProfile != null)
                {
                    _activeProfile.GlobalError.StopUpdate();
                    _activeProfileGlobalCollection[_activeProfile.ProfileId] = null;
                }
                ProfileStorage.Instance.Profile = value;
                if (value == null)
                {
                    ModBusCommandExecutorProvider.CommandExecutor = new CommandExecutorDummy();
                    ModBusInformerProvider.Informer = new ModBusInformerDummy();
                }
                else
                {
                    ModBusCommandExecutorProvider.CommandExecutor = value.ModBusEngine;
                    ModBusInformerProvider.Informer = value.ModBusEngine;
                }
                if (value == null)
                {
                    // With no active profile, every profile that has an engine connects its
                    // ModBus.
                    Profiles.Where(p => p.ModBusEngine != null).ProcessAll(p => p.ModBusEngine.ModBus.Connect());
                }
                else
                {
                    // The new active profile's own ModBus is not touched here; all others are
                    // disconnected.
                    Profiles.Where(p => p.ModBusEngine != null && p != value).ProcessAll(p => p.ModBusEngine.ModBus.Disconnect());
                }
                RaiseModBusReconnect();
                SetProperty(ref _activeProfile, value);
                if (_activeProfile != null)
                {
                    _activeProfile.GlobalError.StartUpdate();
                }
            }
        }

        /// <summary>
        /// Skipped while IsRestarting; otherwise a worker writes a new Guid under "WorkPoint",
        /// triggering the reconnect case in ModBusReconnect.
        /// </summary>
        private void RaiseModBusReconnect()
        {
            if (IsRestarting)
            {
                return;
            }
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                _modBusGlobalCollection["WorkPoint"] = Guid.NewGuid().ToString();
            });
        }

        public bool IsRestarting { get; set; }

        /// <summary>
        /// Null returns at once. Settings are stored, analytic versions checked, the mutex taken,
        /// then the previous instrument disconnected before the new profile is connected and made
        /// active.
        /// </summary>
        public void Connect(Profile profile)
        {
            if (profile == null)
                return;
            StoreManager.StoreSettings(this, profile);
            // chck is the first non-empty CheckVersion result over the sessions' analytics; it
            // blocks connecting only when Connection.Address is nonzero.
            var chck = profile.Sessions.Items.Select(s => AnlVersionsControl.CheckVersion(AnalyticsManager.Analytics.FirstOrDefault(a => a.Name == s.Analytic))).FirstOrDefault(l => !string.IsNullOrEmpty(l));
            if (chck != null && profile.Connection.Address != 0)
            {
                MessageHelper.ShowMessage(string.Format(chck), Ph.P());
                return;
            }
            DirectConnectionsSource.Instance.Source = profile.ExternalConnections;
            try
            {
                // Named mutex in the Global namespace per profile id, created unowned; WaitOne
                // waits 1 ms, and a held mutex means another user holds the profile.
                _mutex = new Mutex(false, @"Global\" + profile.ProfileId);
                if (!_mutex.WaitOne(1))
                {
                    _mutex.Dispose();
                    MessageHelper.PopupMessage(Resources.ProfileManager_ProfileBusy, Ph.P(), 0xFF00AAFF);
                    EventsLogger.Info(this, @"Попытка подключения профиля который используется в другом процессе пользователя.");
                    return;
                }
            }

            catch (AbandonedMutexException)
            {
                _mutex.Dispose();
                MessageHelper.PopupMessage(Resources.ProfileManager_ProfileBusy, Ph.P(), 0xFF00AAFF);
                EventsLogger.Info(this, @"Попытка подключения профиля который используется в другом процессе пользователя.");
                return;
            }
            catch (UnauthorizedAccessException)
            {
                MessageHelper.PopupMessage(@"Попытка подключения используемого другим, текущим в данный момент, профилем.", Ph.P(), 0xFF00AAFF);
                EventsLogger.Info(this, @"Попытка подключения профиля который используем в данный процесс.");
                return;
            }
            PanelLog.InfoMessage(Resources.ProfileManager_ConnectTo, profile.Name, profile.Connection);
            if (ActiveProfile != null && ActiveProfile.Instrument != null)
            {
                ActiveProfile.Instrument.Disconnect();
            }
            // Requires at least one session: the defaults are taken from the first one.
            SampleInfo.DefaultProject = profile.Sessions.Items[0].AnalyticProjectName;
            SampleInfo.DefaultMethod = profile.Sessions.Items[0].AnalyticMethodName;
            AnalysisSampleInfo.DefaultProject = profile.Sessions.Items[0].AnalyticProjectName;
            AnalysisSampleInfo.DefaultMethod = profile.Sessions.Items[0].AnalyticMethodName;
            AnalysisSampleInfo.DefaultChannels = profile.Sessions.Items[0].ChannelsSettings;
            if (profile.Instrument != null)
            {
                profile.Instrument.Connect(profile.Connection.Serialize());
            }
            // Peripheral managers are cleared before the switch; only DirectPeripheralManager
            // reconnects after it.
            profile.SchedulerManager.DeviceFactory.Clear();
            if (profile.SchedulerManager.DirectPeripheralManager != null)
            {
                profile.SchedulerManager.DirectPeripheralManager.Clear();
            }
            if (profile.SchedulerManager.InstrumentPeripheralManager != null)
            {
                profile.SchedulerManager.InstrumentPeripheralManager.Clear();
            }
            // The setter disconnects the ModBus of other profiles and posts "WorkPoint".
            ActiveProfile = profile;
            if (profile.SchedulerManager.DirectPeripheralManager != null)
            {
                profile.SchedulerManager.DirectPeripheralManager.Connect();
            }
            // Passive devices connect on a worker, so OnConnect can fire before they finish.
            PanelThreadHelper.QueueUserWorkItem(() => profile.PassiveDevicesManager.Connect());
            RaiseOnConnect();
        }

        /// <summary>
        /// Unknown ids change nothing; otherwise every other profile is removed from the list
        /// before connecting.
        /// </summary>
        public void StartProfile(string profileId)
        {
            var prfl = Profiles.FirstOrDefault(p => string.Equals(profileId, p.ProfileId));
            if (prfl == null)
                return;
            IsSingleProfileMode = true;
            foreach (var p in _profiles.Where(p => p != prfl).ToArray())
            {
                _profiles.Remove(p);
            }
            prfl.IsSelected = true;
            Connect(prfl);
        }

        /// <summary>
        /// OnDisconnect fires while ActiveProfile still holds the profile; clearing it then
        /// reconnects the ModBus of all profiles, and teardown is queued.
        /// </summary>
        public void Disconnect()
        {
            if (_mutex != null)
            {
                _mutex.Dispose();
            }
            var a = ActiveProfile;
            if (a != null && a.GlobalError != null)
            {
                a.GlobalError.StopUpdate();
                a.GlobalError.Reset();
            }
            RaiseOnDisconnect();
            var profile = ActiveProfile;
            ActiveProfile = null;
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                // Teardown runs only for a profile with an instrument, saving its settings first;
                // TaskManagers are cleared through PanelThreadHelper.Invoke.
                if (profile != null && profile.Instrument != null)
                {
                    StoreManager.StoreSettings(this, profile);
                    profile.Instrument.Disconnect();
                    profile.AnalysisProcessorManager.Reset();
                    PanelThreadHelper.Invoke(() => profile.TaskManagers.Clear());
                    if (profile.SchedulerManager.DirectPeripheralManager != null)
                    {
                        profile.SchedulerManager.DirectPeripheralManager.Disconnect();
                    }
                    profile.PassiveDevicesManager.Disconnect();
                }
            });
        }

        /// <summary>
        /// Assigned by Connect for each attempt and disposed by Disconnect.
        /// </summary>
        private Mutex _mutex;

        /// <summary>
        /// Detaches the ModBus handler before disposing the collection, then disconnects every
        /// profile's ModBus.
        /// </summary>
        public void Dispose()
        {
            _modBusGlobalCollection.Changed -= ModBusReconnect;
            _modBusGlobalCollection.Dispose();
            Profiles.Where(p => p.ModBusEngine != null).ProcessAll(p => p.ModBusEngine.ModBus.Disconnect());
        }

        /// <summary>
        /// Disconnects ModBus, removes the profile and deletes its file; delete errors are logged
        /// only.
        /// </summary>
        public void RemoveProfile(Profile profile)
        {
            if (profile.ModBusEngine != null)
            {
                profile.ModBusEngine.ModBus.Disconnect();
            }
            Profiles.Remove(profile);
            try
            {
                var fn = ProfileFileNameHelper.GetProfileFileName(profile);
                if (File.Exists(fn))
                    File.Delete(fn);
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{078FA798-EE36-4B60-A076-19172129029D}");
            }
        }
    }
}
