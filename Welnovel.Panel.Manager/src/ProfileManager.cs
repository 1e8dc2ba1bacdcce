/*
 * Keeps an in-memory list of panel profiles in sync with the *.profile files of a folder and
 * restarts panels whose heartbeat has stopped. The constructor loads every file, then a
 * FileSystemWatcher records changed paths in a pending set and restarts a one-shot timer. After a
 * burst of events, UpdateProfiles reloads each pending path once. A shared GlobalCollection keyed
 * by profile id holds serialized ActiveProfileInfo heartbeats; its Changed event resets a
 * profile's watchdog. RunWatchDog polls those entries and reopens panels whose last tick is too
 * old. When both locks are needed, the pending-set lock is taken before the list lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Globals.GlobalCollection;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Manager
{
    internal class ProfileManager : IDisposable
    {
        // The "ProfilesFolder" app setting, when given, takes the place of the Panel's own folder.
        private static readonly string ProfilesFolder = System.Configuration.ConfigurationManager.AppSettings["ProfilesFolder"] ?? Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Welnovel",
                    "Welnovel.Panel.UI",
                    "Profiles");

        private static ProfileManager _instance;
        /// <summary>
        /// Created lazily on first access, which happens in the service's OnStart.
        /// </summary>
        public static ProfileManager Instance
        {
            get { return _instance ?? (_instance = new ProfileManager()); }
        }

        private readonly FileSystemWatcher _watcher;
        /// <summary>
        /// Created without a due time, so it fires only after Changed arms it.
        /// </summary>
        private readonly Timer _changeTimer;

        public readonly GlobalCollection ActiveProfileGlobalCollection = new GlobalCollection("ActiveProfiles");
        private readonly List<Profile> _profiles = new List<Profile>();
        /// <summary>
        /// Used as a set of pending file paths; the values are always true, and repeated events for
        /// one path collapse into one entry.
        /// </summary>
        private readonly Dictionary<string, bool> _changedProfiles = new Dictionary<string, bool>();

        private ProfileManager()
        {
            // The timer must exist before the watcher is enabled, because Changed calls it.
            _changeTimer = new Timer(UpdateProfiles);
            // FileSystemWatcher throws for a directory that does not exist, so the folder is
            // created first; this is a no-op when it already exists.
            Directory.CreateDirectory(ProfilesFolder);
            FillProfiles();
            _watcher = new FileSystemWatcher(ProfilesFolder);
            _watcher.Changed += Changed;
            _watcher.Deleted += Changed;
            _watcher.Created += Changed;
            _watcher.Renamed += Changed;
            _watcher.EnableRaisingEvents = true;
            ActiveProfileGlobalCollection.Changed += ActiveProfileCollectionChanged;
        }

        /// <summary>
        /// e.Index is matched against ProfileId, and ids not in the list are ignored. An emptied
        /// entry first stops the panel watchdog; in every case the watchdog is then reinitialized
        /// and ticked.
        /// </summary>
        private void ActiveProfileCollectionChanged(GlobalCollection sender,GlobalCollectionChangedEventArgs e)
        {
            lock (_profiles)
            {
                var profile = _profiles.FirstOrDefault(p=>p.ProfileId == e.Index);
                if(profile == null)
                {
                    return;
                }
                if (String.IsNullOrEmpty(e.Value))
                {
                    profile.StopPanelWatchDog();
                }
                profile.InitWatchDog();
                profile.WatchDogTick();
            }
            
        }

        /// <summary>
        /// Endless pool-thread loop. It sleeps one second while the collection is inactive;
        /// otherwise it checks every profile and then waits five seconds. The inner try keeps one
        /// failing profile from skipping the rest, and the outer try keeps the loop alive.
        /// </summary>
        private void RunWatchDog()
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
                {
                    while (true)
                    {
                        try
                        {
                            if (!ActiveProfileGlobalCollection.IsActive)
                            {
                                Thread.Sleep(1000);
                                continue;
                            }
                            // Iterates a copy so that reloads changing the list do not break the
                            // enumeration.
                            foreach (var profile in _profiles.ToArray())
                            {
                                try
                                {
                                    if (!profile.WatchDog)
                                    {
                                        continue;
                                    }
                                    var info = ActiveProfileGlobalCollection[profile.ProfileId];
                                    if (string.IsNullOrEmpty(info))
                                    {
                                        continue;
                                    }
                                    var item = Serializer.DeserializeFromString<ActiveProfileInfo>(info);
                                    // A tick 12 seconds old gives 12 > 10 and a restart; a tick
                                    // exactly 10 seconds old does not.
                                    if ((DateTime.Now - item.LastTick).TotalSeconds > 10)
                                    {
                                        EventsLogger.Info(this, "Перезапуск профиля по событию Watchdog " + profile.ProfileId);
                                        // Kills whatever process has the recorded id before a new
                                        // panel is opened.
                                        Process.GetProcesses().Where(p => p.Id == item.ProcessId)
                                            .ProcessAll(proc =>
                                                {
                                                    if (proc != null) proc.Kill();
                                                }, null);

                                        Process process;
                                        profile.OnOpen(out process);
                                        // If no process was started, the entry stays unchanged and
                                        // the restart is tried again on the next round.
                                        if (process != null)
                                        {
                                            // A fresh tick is written back so the next round does
                                            // not at once restart the panel just opened.
                                            item.ProcessId = process.Id;
                                            item.LastTick = DateTime.Now;
                                            ActiveProfileGlobalCollection[profile.ProfileId] = Serializer.SerializeToStrig(item);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    EventsLogger.Error(this, ex, "{0B80113F-4196-4E8E-BC4F-B6A78F2F0BF0}");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            EventsLogger.Error(this, ex, "{87A3578F-B1FA-404D-A692-DA4320CB3127}");
                        }
                        Thread.Sleep(5000);
                    }
                });
        }

        /// <summary>
        /// Timer callback. It takes a snapshot of the pending set because entries are removed
        /// during the loop. Each path's current profile is disposed and dropped, then the file is
        /// loaded again. A deleted or unreadable file therefore leaves no profile for that path.
        /// </summary>
        private void UpdateProfiles(object state)
        {
            lock (_changedProfiles)
            {
                var collection = _changedProfiles.ToArray();
                foreach (var file in collection)
                {
                    lock (_profiles)
                    {
                        var profile = _profiles.FirstOrDefault(p => p.FileName == file.Key);
                        if (profile != null)
                        {
                            profile.Dispose();
                        }
                        // Remove(null) only returns false when no profile matched.
                        _profiles.Remove(profile);
                        profile = LoadProfile(file.Key);
                        if (profile != null)
                        {
                            _profiles.Add(profile);
                        }
                        _changedProfiles.Remove(file.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Runs for creates, changes, deletes and renames. Only paths ending exactly in ".profile"
        /// are queued, and the comparison is case-sensitive.
        /// </summary>
        private void Changed(object sender, FileSystemEventArgs e)
        {
            lock (_changedProfiles)
            {
                if (Path.GetExtension(e.FullPath) == ".profile")
                {
                    _changedProfiles[e.FullPath] = true;
                }
                var renamed = e as RenamedEventArgs;
                // For a rename the old path is queued as well, so the old profile is dropped while
                // the new path is loaded.
                if (renamed != null && Path.GetExtension(renamed.OldFullPath) == ".profile")
                {
                    _changedProfiles[renamed.OldFullPath] = true;
                }
            }
            // Restarts the one-shot countdown on each event. For events at 0, 400 and 900 ms,
            // UpdateProfiles runs once at about 1900 ms.
            _changeTimer.Change(1000, Timeout.Infinite);
        }

        /// <summary>
        /// Disposes and clears the current list, then loads each *.profile file. An exception is
        /// logged and leaves the files read so far in the list.
        /// </summary>
        private void FillProfiles()
        {
            try
            {
                lock (_profiles)
                {
                    foreach (var profile in _profiles)
                    {
                        profile.Dispose();
                    }
                    _profiles.Clear();
                    foreach (var file in Directory.EnumerateFiles(ProfilesFolder, "*.profile"))
                    {
                        var profile = LoadProfile(file);
                        if (profile != null)
                        {
                            _profiles.Add(profile);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{8934BA35-9482-4C13-A5D4-D5CEC547FDD9}");
            }
        }

        /// <summary>
        /// Deserializes the file, records its path for later matching in UpdateProfiles, runs Init
        /// and connects ModBus. Only profiles with a ModBus object are returned; others, and any
        /// load that throws, give null and are left out of the list.
        /// </summary>
        private Profile LoadProfile(string fileName)
        {
            try
            {
                var profile = Serializer.DeserializeFromFile<Profile>(fileName);
                profile.FileName = fileName;
                profile?.Init();
                if (profile != null && profile.ModBus != null)
                {
                    profile.ModBus.Connect();
                    return profile;
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{2F73FEE9-EF60-4A02-B11F-DB4B0AD46621}");
            }
            return null;
        }

        public IEnumerable<Profile> Profiles { get { return _profiles; } }

        /// <summary>
        /// Detaches the handlers and stops notifications, so no further reloads get queued.
        /// </summary>
        public void Dispose()
        {
            _watcher.Changed -= Changed;
            _watcher.Deleted -= Changed;
            _watcher.Created -= Changed;
            _watcher.Renamed -= Changed;
            _watcher.EnableRaisingEvents = false;
        }
    }
}
