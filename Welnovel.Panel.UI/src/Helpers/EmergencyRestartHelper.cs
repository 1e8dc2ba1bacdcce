/*
 * Restarts the panel as a new process, carrying over which task managers and scheduler were
 * running. Restart queues work off the calling thread, stops if MemoryLimitControl is off or a
 * restart is already flagged, then waits for working task managers, a busy scheduler event and any
 * Analysis stage, and asks for confirmation on the UI thread. Confirming saves settings,
 * disconnects, launches the entry assembly with restart arguments and closes every window;
 * cancelling starts again what was stopped. ProcessRestarted, run in the new process, waits for
 * the profile, connection and parameters before starting the listed task managers and scheduler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Profile;
using Welnovel.Panel.Scheduler;
using Welnovel.Panel.Scheduler.Engines;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.TaskManager;
using Welnovel.Panel.UI.Common;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Helpers
{
    public static class EmergencyRestartHelper
    {
        private const string ClassId = "EmergencyRestartHelper";
        /// <summary>
        /// Entry dropped when ProcessRestarted splits the TaskManagers argument.
        /// </summary>
        private const string EmptyTaskManager = "Empty";

        /// <summary>
        /// The optional checkNeeded is asked only after all waits finish; returning false cancels
        /// the restart.
        /// </summary>
        public static void Restart(Func<bool> checkNeeded = null)
        {
            PanelThreadHelper.QueueUserWorkItem(delegate
            {
                // Stops before logging or flagging anything when memory limit control is off.
                if (!Settings.Default.MemoryLimitControl)
                {
                    return;
                }
                EventsLogger.Info(ClassId, "Запрошен перезапуск панели.");

                // IsRestarting makes repeated requests return here; it is cleared by
                // CancelRestart, or by ProcessRestart when no application is found.
                if (ProfileManager.Instance.IsRestarting)
                {
                    return;
                }
                ProfileManager.Instance.IsRestarting = true;
                ConfirmRestart(checkNeeded);
            });
        }

        private static void ConfirmRestart(Func<bool> checkNeeded)
        {
            // Each wait blocks this worker thread in turn; the returned ids and scheduler token
            // are what CancelRestart or RunPanel later start again.
            IList<string> runTaskManagers = WaitTaskManagers();
            string scheduler = WaitScheduler();
            WaitAnalysis();

            // checkNeeded is re-evaluated after the waits, since the restart may no longer be
            // needed; CancelRestart then starts the stopped managers and scheduler again and clears
            // IsRestarting, which lets later requests proceed.
            if (checkNeeded != null && !checkNeeded())
            {
                CancelRestart(runTaskManagers, scheduler);
                return;
            }

            // The confirmation dialog must run on the UI thread, so it is invoked there with one
            // callback for each answer.
            PanelThreadHelper.Invoke(delegate
            {
                ContentHostingService.Confirm(Resources.EmergencyRestartHelper_ConfirmRestar,
                    () => ProcessRestart(runTaskManagers, scheduler),
                    () => CancelRestart(runTaskManagers, scheduler));
            });
        }

        /// <summary>
        /// Returns at once when there is no active profile or no instrument.
        /// </summary>
        private static void WaitAnalysis()
        {
            Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
            {
                return;
            }
            IInstrument2 instrument = profile.Instrument;
            if (instrument == null)
            {
                return;
            }
            // Polls until no stage is Analysis, giving up if the instrument disconnects.
            WaitHelper.Wait(() => instrument.Stage.All(s => s != InstrumentStage.Analysis), 1000,
                () => !instrument.IsConnected);
        }

        /// <summary>
        /// Blocks until every Working task manager signals, then returns the ids of those still
        /// Working; null means no profile or no manager was working.
        /// </summary>
        private static IList<string> WaitTaskManagers()
        {
            Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
            {
                return null;
            }
            var eventWaaitHandles = new List<ManualResetEvent>();

            TaskManager.TaskManager[] tasks =
                profile.TaskManagers.Where(tm => tm.State == TaskManagerState.Working).ToArray();
            if (tasks.Length == 0)
            {
                return null;
            }

            EventsLogger.Info(ClassId, "Ожидаем завершения работы планировщика. +");
            foreach (TaskManager.TaskManager tm in tasks)
            {
                var eventFinished = new ManualResetEvent(false);
                eventFinished.Reset();
                eventWaaitHandles.Add(eventFinished);
                // Only the first EventFinished acts: WaitOne(0) sees the handle already set, so
                // later events leave their flags alone; the first marks the event as restarting
                // and stops its sequence.
                tm.EventFinished += ev =>
                {
                    if (eventFinished.WaitOne(0))
                    {
                        return;
                    }
                    eventFinished.Set();
                    ev.IsRestarting = true;
                    ev.StopSequence = true;
                };
                // A finished sequence also releases the wait for this manager.
                tm.SequenceFinished += (sender, args) => eventFinished.Set();
            }

            // Waits on each handle with no timeout, so this thread stays here until every manager
            // has raised one of the two events.
            eventWaaitHandles.ProcessAll(e => e.WaitOne());

            EventsLogger.Info(ClassId, "Ожидаем завершения работы планировщика. -");
            // Re-queried after the wait, so only managers still Working are reported, by id so the
            // list can travel on the command line.
            return profile.TaskManagers.Where(tm => tm.State == TaskManagerState.Working).ToArray().Select(tm => tm.Id.Id)
                .ToList();
        }

        /// <summary>
        /// Returns null unless a profile, scheduler and current event exist and the scheduler is
        /// busy; otherwise waits for the current event's engine to finish, stops the scheduler
        /// engine and returns a fixed token. Callers only test the token for null, and RunPanel
        /// passes it as the Scheduler argument.
        /// </summary>
        private static string WaitScheduler()
        {
            var finishedEvent = new ManualResetEvent(false);
            finishedEvent.Reset();
            Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
            {
                return null;
            }
            Welnovel.Panel.Scheduler.Model.Scheduler scheduler = profile.SchedulerManager.Scheduler;
            if (scheduler == null)
            {
                return null;
            }
            if (!scheduler.IsBusy)
            {
                return null;
            }
            SchedulerEvent schedulerEvent = scheduler.CurrentEvent;
            if (schedulerEvent == null)
            {
                return null;
            }
            // Subscribes before waiting; the wait has no timeout.
            schedulerEvent.Engine.Finished += engine => finishedEvent.Set();
            finishedEvent.WaitOne();
            scheduler.Engine.Stop(true);

            return "{9a54179c-bb73-4226-8977-8b33a78c6293}";
        }

        /// <summary>
        /// Clears the flag before the profile check, so later requests are accepted even when no
        /// profile remains.
        /// </summary>
        private static void CancelRestart(IList<string> runTaskManagers, string scheduler)
        {
            EventsLogger.Info(ClassId, "Перезапуск отменён.");
            ProfileManager.Instance.IsRestarting = false;
            Profile.Profile profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
            {
                return;
            }
            if (runTaskManagers != null)
            {
                foreach (string tm in runTaskManagers)
                {
                    // Ids with no matching task manager are skipped.
                    TaskManager.TaskManager eventDriven =
                        profile.TaskManagers.FirstOrDefault(t => t.Id.Id == tm);
                    eventDriven?.Start(true);
                }
            }
            if (scheduler != null)
            {
                profile.SchedulerManager.Scheduler.Engine.Start(true);
            }
        }

        /// <summary>
        /// Settings and the active profile id are stored before disconnecting, and the new process
        /// is launched before any window is closed.
        /// </summary>
        private static void ProcessRestart(IList<string> runTaskManagers, string scheduler)
        {
            Settings.Default.Save();
            // With no active profile this is null, which RunPanel writes as an empty Profile
            // value.
            string profile = ProfileManager.Instance.ActiveProfile == null
                ? null
                : ProfileManager.Instance.ActiveProfile.ProfileId;
            StoreManager.StoreSettings(null, profile);

            ProfileManager.Instance.Disconnect();
            RunPanel(profile, runTaskManagers, scheduler);

            PanelThreadHelper.QueueUserWorkItem(delegate
            {
                Application application = Application.Current;
                if ((application == null) || (application.Dispatcher == null))
                {
                    ProfileManager.Instance.IsRestarting = false;
                    EventsLogger.Debug(ClassId, "application == null || application.Dispatcher == null");
                    return;
                }
                // Closing runs at ApplicationIdle on the dispatcher; windows are closed newest
                // first, and PanelWindow instances use their Close(true) overload.
                application.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, (Action) delegate
                {
                    foreach (Window item in application.Windows.OfType<Window>().Reverse())
                    {
                        var panelWindow = item as PanelWindow;
                        if (panelWindow != null)
                        {
                            panelWindow.Close(true);
                        }
                        else
                        {
                            item.Close();
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Launches the entry assembly again, doing nothing when it or its location is unavailable.
        /// Example: profile P1, managers a and b, and a scheduler token give " /Restart Profile=P1
        /// TaskManagers=a|b Scheduler=&lt;token&gt; /NoLogin".
        /// </summary>
        private static void RunPanel(string profile, IList<string> runTaskManagers, string scheduler)
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly == null)
            {
                return;
            }

            string filename = entryAssembly.Location;
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            var info = new ProcessStartInfo(filename)
            {
                UseShellExecute = false,
                Arguments = " /Restart"
            };
            info.Arguments += string.Format(" Profile={0} ", profile);
            if (runTaskManagers != null)
            {
                info.Arguments += string.Format(" TaskManagers={0}", string.Join("|", runTaskManagers));
            }
            if (scheduler != null)
            {
                info.Arguments += string.Format(" Scheduler={0}", scheduler);
            }
            info.Arguments += " /NoLogin";

            Process.Start(info);
        }

        /// <summary>
        /// Runs in the restarted process. Each stage waits in turn for a profile, an instrument, a
        /// connection, loaded parameters and the listed task managers; most waits give up when the
        /// active profile disappears, and any failed stage ends the work without starting anything.
        /// </summary>
        public static void ProcessRestarted()
        {
            PanelThreadHelper.QueueUserWorkItem(delegate
            {
                if (!WaitHelper.Wait(() => ProfileManager.Instance.ActiveProfile != null, 1000))
                {
                    return;
                }
                Profile.Profile profile = ProfileManager.Instance.ActiveProfile;

                if (!WaitHelper.Wait(() => profile.Instrument != null, 1000,
                    () => ProfileManager.Instance.ActiveProfile == null))
                {
                    return;
                }
                if (!WaitHelper.Wait(() => ProfileManager.Instance.ActiveProfile.Instrument.IsConnected, 1000,
                    () => ProfileManager.Instance.ActiveProfile == null))
                {
                    return;
                }

                // Created signaled and then reset, so it starts unsignaled.
                var paramsLoaded = new ManualResetEvent(true);
                paramsLoaded.Reset();
                profile.Instrument.AllParametersLoaded += instrument => paramsLoaded.Set();
                // Waits up to 20000 ms; on timeout it still continues if the parameters are
                // already loaded, which covers the event having fired before the handler was
                // attached.
                if (!paramsLoaded.WaitOne(20000))
                {
                    if (!profile.Instrument.IsAllParamsLoaded)
                    {
                        return;
                    }
                }

                if (!string.IsNullOrEmpty(CommandLine.TaskManagers))
                {
                    // Splits the argument on '|' and drops Empty entries; for example "a|Empty"
                    // leaves only a.
                    string[] managers =
                        CommandLine.TaskManagers.Split('|').ToArray().Where(f => f != EmptyTaskManager).ToArray();
                    if (!WaitHelper.Wait(
                        () => managers.All(tm => profile.TaskManagers.Any(t => t.Id.Id == tm)), 1000,
                        () => ProfileManager.Instance.ActiveProfile == null))
                    {
                        return;
                    }
                    foreach (string tm in managers)
                    {
                        TaskManager.TaskManager eventDriven =
                            profile.TaskManagers.FirstOrDefault(t => t.Id.Id == tm);
                        eventDriven?.Start(true);
                    }
                }
                // Unlike CancelRestart, the scheduler engine here is started with false.
                if (CommandLine.Scheduler != null)
                {
                    profile.SchedulerManager.Scheduler.Engine.Start(false);
                }
            });
        }
    }
}
