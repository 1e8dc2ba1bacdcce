/*
 * Runs one scheduler event from start to finish. Start prepares the tasks and group actions and,
 * for time or calendar events, waits for the start moment. It then starts a background thread that
 * calls ChargeNew about once a second to launch ready tasks, and confirms group actions whose
 * tasks are done. The calling thread blocks until that thread ends, then marks the event Finished
 * and raises Finished. Stop and Pause set the _stopPending and _isPaused flags that the waits and
 * the loop poll, and pass the call on to the task engines.
 */
namespace Welnovel.Panel.Scheduler.Engines
{
    using System;
    using System.Linq;
    using Common;
    using Common.Helpers;
    using Common.Primitives;
    using Common.Primitives.Helpers;
    using Converter.Logger;

    using Welnovel.Panel.Scheduler.Helpers;
    using Welnovel.Panel.Scheduler.Model;
    using Welnovel.Panel.Scheduler.Tasks.Analysis;
    using Peripheral.Common;
    using System.Collections.Generic;
    using System.Threading;

    public class SchedulerEventEngine
    {
        private readonly SchedulerEvent _schedulerEvent;

        /// <summary>
        /// Set by Stop. The start-time waits, the main loop and ChargeNew read it. Start clears it
        /// only after preparation is done.
        /// </summary>
        private bool _stopPending;

        /// <summary>
        /// While true, the charger loop waits. A later call to Start resumes the Processing tasks
        /// instead of doing a full restart.
        /// </summary>
        private bool _isPaused;

        /// <summary>
        /// Backing field of SkippingTask. Its setter also publishes a global event, so assign
        /// through the property.
        /// </summary>
        private AnalysisTask _skippingTask;

        private SchedulerTask[] _current = { };

        public SchedulerEventEngine(SchedulerEvent schedulerEvent)
        {
            _schedulerEvent = schedulerEvent;
        }

        /// <summary>
        /// Выполняет методы ВСЕХ задач перед запуском прибора/прибора. 
        /// Метод необходим для методов, которые создают сразу несколько файлов методов.
        /// </summary>
        public void RunMethodBeforeStart()
        {
            var scheduler = _schedulerEvent.GetParent<SchedulerManager>();
            if (scheduler == null) return;    //never must be

            // Groups active analysis tasks by start channel, so PreRunMethod runs once per
            // channel, on the first task of each group in collection order.
            var groupTasks2 = _schedulerEvent.Tasks.OfType<AnalysisTask>().Where(t => t.IsActive).GroupBy(t => t.StartChannel);
            foreach (var tasksGroup in groupTasks2)
            {
                var task = tasksGroup.FirstOrDefault();
                if (task == null) continue;   //never must be
                // The flag is true when any of the first StartChannelsCount instrument stages
                // equals the default InstrumentStage. The cast throws InvalidCastException if the
                // instrument does not implement IMultipleStartInstrument.
                task.PreRunMethod(((IMultipleStartInstrument)scheduler.Instrument).Stage.Take(scheduler.Instrument.StartChannelsCount).Any(s => s == default(InstrumentStage)));
            }
            
        }

        /// <summary>
        /// Выполняет задачу
        /// </summary>
        public void Start()
        {
            // Clears Tag on every analysis task, because FindParallelTasks stores the task whose
            // device a parallel task shares there.
            _schedulerEvent.Tasks.OfType<AnalysisTask>().ProcessAll(at => { at.Tag = null; });
            _schedulerEvent.UpdateDevices(null);
            var scheduler = _schedulerEvent.GetParent<Model.Scheduler>();

            #region Подготовка серии

            // Resume after Pause: only engines of tasks still in Processing are restarted, and the
            // method returns at once. It does not block here or raise Finished, because the
            // earlier Start call is still waiting on its own thread.
            if (_isPaused)
            {
                _isPaused = false;
                _schedulerEvent.Tasks.Where(t => t.Status == SchedulerTaskStatus.Processing).ProcessAll(t => t.Engine.Start());
                return;
            }

            // Sync lines with no sync points are dropped. ToArray takes a snapshot first, so
            // Remove does not change the collection being enumerated.
            _schedulerEvent.SyncLines.Where(sl => sl.SyncPoints.Count == 0).ToArray().ProcessAll(sl => _schedulerEvent.SyncLines.Remove(sl));
            // Only group actions with at least one active task are run and tracked. The loop later
            // removes each action that confirms Success.
            var actions = _schedulerEvent.GroupActions.Where(a => a.Tasks.Any(t => t.IsActive)).ToList();
            actions.ProcessAll(a => a.Run());
            _schedulerEvent.Reset();
            _schedulerEvent.Status = SchedulerEventStatus.Processing;
            PrepareTasks(_schedulerEvent.Tasks);

            #endregion

            // Cleared after preparation so that the start-time waits below begin with no stop
            // pending.
            _stopPending = false;
            _isPaused = false;

            #region Ожидание выполнения условия старта (таймер/даты)

            // Waits until the time of day is reached, with _stopPending as the cancel condition.
            // If the wait fails, Start returns without launching the thread or raising Finished.
            if (_schedulerEvent.IsTimeEvent && !WaitHelper.Wait(() => _schedulerEvent.TimeOfDay <= DateTime.Now.TimeOfDay, 1000, () => _stopPending))
                return;
            // Both the date and the time of day must be reached. For example, with CalendarDate
            // set to yesterday and TimeOfDay at 23:00, at 09:00 today it keeps waiting until
            // 23:00.
            if (_schedulerEvent.IsCalendarEvent && !WaitHelper.Wait(() =>
                        _schedulerEvent.CalendarDate.Date <= DateTime.Now.Date && _schedulerEvent.TimeOfDay <= DateTime.Now.TimeOfDay, 1000, () => _stopPending))
                return;

            #endregion

            // Starts non-signalled. The thread sets it in its finally block, so the wait below
            // returns whether the loop ends normally, returns early or throws.
            var isBusy = new ManualResetEvent(false);
            PanelThreadHelper.StartThread(() =>
            {
                EventsLogger.Info(this, "Запуск потока выбора задач");
                isBusy.Reset();
                try
                {
                    #region Основной цикл подачи задач в прибор

                    // Keeps running while no stop is pending and either some active task is not in
                    // a terminal status, or some tracked action has all its active tasks Finished
                    // and still needs confirming. For example, if every task is Finished but an
                    // action answers Repeat, its tasks are reset and the loop continues.
                    while (!_stopPending && (_schedulerEvent.Tasks.Where(t => t.IsActive).Any(t => t.Status != SchedulerTaskStatus.Finished &&
                                                                                                   t.Status != SchedulerTaskStatus.Missed &&
                                                                                                   t.Status != SchedulerTaskStatus.Banned &&
                                                                                                   t.Status != SchedulerTaskStatus.Interrupted) ||
                                             actions.Any(ga=> ga.Tasks.Where(t=>t.IsActive).All(t=>t.Status == SchedulerTaskStatus.Finished))))
                    {
                        // Blocks while paused. A stop requested during the pause ends the thread.
                        if (!WaitHelper.Wait(() => !_isPaused, 1000, () => _stopPending)) return;
                        // ToArray is needed because the Success case removes items from actions
                        // while this loop runs.
                        foreach (var action in actions.Where(ga => ga.Tasks.Where(t => t.IsActive).All(t => t.Status == SchedulerTaskStatus.Finished)).ToArray())
                        {
                            var result = action.ConfirmCompletion();
                            switch (result.ExecutionResult)
                            {
                                case SchedulerGroupActionResult.Success:
                                    actions.Remove(action);
                                    break;
                                case SchedulerGroupActionResult.Repeat:
                                    // Re-prepares only the listed tasks, which makes them ready
                                    // again for ChargeNew.
                                    PrepareTasks(result.TasksToRepeat);
                                    break;

                                case SchedulerGroupActionResult.Stop:
                                    //потоко не безопасно, но все сработает в любом случае
                                    scheduler.Engine.Stop(false);
                                    // Returning still runs the finally block, so the waiting Start
                                    // call wakes and reports Finished.
                                    return;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                        // The result is not used. Each cycle starts what it can, then sleeps one
                        // second.
                        ChargeNew();
                        Thread.Sleep(1000);
                    }
                    #endregion
                }
                finally
                {
                    isBusy.Set();
                    EventsLogger.Info(this, "Поток выбора задач завершил работу");
                }
            }, "Scheduler task charger", true, ApartmentState.Unknown);
            
            //ожидание окончания задачи
            isBusy.WaitOne();
            // Reached after the thread ends for any reason, including Stop, so Finished is raised
            // in those cases too.
            _schedulerEvent.Status = SchedulerEventStatus.Finished;
            RaiseFinished(this);
        }

        public event Action<SchedulerEventEngine> Finished;

        /// <summary>
        /// Starts tasks for one cycle and returns true if any was started. Exceptions are logged
        /// and give false, so the charger loop keeps going.
        /// </summary>
        private bool ChargeNew()
        {
            try
            {
                var anyStarted = false;
                if (_stopPending) return false;
                // A non-analysis task runs alone: while one is Processing, nothing else is
                // started.
                if (_schedulerEvent.Tasks.ToArray().Where(t => !(t is AnalysisTask)).Any(t => t.Status == SchedulerTaskStatus.Processing)) return false;

                var freeActivefTasks = _schedulerEvent.Tasks.ToArray().Where(IsReadyTask).ToArray();
                // At most one high-priority task starts per cycle. Its flag is cleared, so the
                // priority applies to a single start only.
                var hpTask = freeActivefTasks.OfType<AnalysisTask>().FirstOrDefault(t => t.IsHighPriority);
                if (hpTask != null)
                {
                    hpTask.Engine.Start();
                    SkippingTask = null;
                    hpTask.IsHighPriority = false;
                    return true;
                }

                if (freeActivefTasks.Length == 0) return false;

                var otherTasks = freeActivefTasks.Where(t => !(t is AnalysisTask));
                // The first ready non-analysis task in collection order acts as a barrier.
                var aloneTask = otherTasks.FirstOrDefault();
                if (aloneTask != null)
                {
                    var index = _schedulerEvent.Tasks.IndexOf(aloneTask);
                    // The task starts only when no active analysis task placed before it is still
                    // pending or Processing. For example, with [A1 pending, W], W waits until A1
                    // moves on.
                    if (!_schedulerEvent.Tasks.ToArray().OfType<AnalysisTask>()
                         .Where(t => t.IsActive && (t.Status == default(SchedulerTaskStatus) || t.Status == SchedulerTaskStatus.Processing))
                         .Where(t => _schedulerEvent.Tasks.IndexOf(t) < index)
                         .Any())
                    {
                        aloneTask.Engine.Start();
                        SkippingTask = null;
                        return true;
                    }
                }

                // Analysis candidates are limited to those placed before the barrier task. If
                // there is no barrier, every ready analysis task is a candidate.
                var analysisTasks = freeActivefTasks.OfType<AnalysisTask>().Where(t => aloneTask == null || _schedulerEvent.Tasks.IndexOf(t) < _schedulerEvent.Tasks.IndexOf(aloneTask)).ToArray();
                var busyTasks = GetBusyTasks();
                if (analysisTasks.Length == 0) return false;

                // Each channel considers only its first ready task, anlTask, so tasks on one
                // channel start in list order.
                foreach (var sameChannelTasks in analysisTasks.GroupBy(t => t.StartChannel))
                {
                    var parallels = new List<AnalysisTask>();
                    var deviceParallels = new List<AnalysisTask>();
                    var anlTask = sameChannelTasks.FirstOrDefault();
                    if (anlTask == null) continue;              //never must be

                    foreach (var busyTask in busyTasks)
                    {
                        // Collects extra ready tasks that a parallel-capable device of any busy
                        // task can still take. Distinct below drops tasks collected more than
                        // once.
                        FindDeviceParallelTasks(busyTask, analysisTasks, busyTasks, deviceParallels);
                    }
                    deviceParallels.Distinct().ProcessAll(t =>
                                                          {
                                                              // A device-parallel candidate is held back while an
                                                              // earlier ready task exists that is either
                                                              // non-analysis or on the candidate's channel.
                                                              if (freeActivefTasks.Any(ft => (!(ft is AnalysisTask) || t.StartChannel == ((AnalysisTask)ft).StartChannel) && _schedulerEvent.Tasks.IndexOf(ft) < _schedulerEvent.Tasks.IndexOf(t))) return;
                                                              t.Engine.Start();
                                                              SkippingTask = null;
                                                              anyStarted = true;
                                                          });
                    deviceParallels.Clear();

                    // A channel runs only one primary task at a time.
                    if (!busyTasks.Any(bt => bt.StartChannel == anlTask.StartChannel))
                    {
                        anlTask.Engine.Start();
                        anyStarted = true;
                        SkippingTask = null;

                        // Busy tasks are re-read because anlTask is now Processing, so its channel
                        // counts as busy for the sync-line search.
                        busyTasks = GetBusyTasks();
                        FindSynchronizedParallels(anlTask, analysisTasks, busyTasks, parallels);
                        // anlTask is excluded because it has already been started.
                        parallels.Distinct().Where(t=>t != anlTask).ProcessAll(t =>
                                                                   {
                                                                       t.Engine.Start();
                                                                       SkippingTask = null;
                                                                       anyStarted = true;
                                                                   });
                        busyTasks = GetBusyTasks();
                    }
                }
                return anyStarted;
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{beea786a-d533-42bd-85aa-394bc26afd3e}");
                return false;
            }
        }

        private AnalysisTask[] GetBusyTasks()
        {
            // Unlike IsBusyTask, this ignores IsActive.
            return _schedulerEvent.Tasks.OfType<AnalysisTask>().Where(t => t.Status == SchedulerTaskStatus.Processing).ToArray();
        }

        /// <summary>
        /// Recursively collects ready tasks that share a sync line with task, following chains of
        /// lines. The Contains check stops the recursion from returning to a task already visited.
        /// </summary>
        private void FindSynchronizedParallels(AnalysisTask task, AnalysisTask[] freeActiveTasks, AnalysisTask[] busyTasks, List<AnalysisTask> result)
        {
            var syncLines = _schedulerEvent.SyncLines.Where(sl => task.SyncPoints.Any(sp => sp.SyncLine == sl)).ToArray();
            var parallels = freeActiveTasks.Where(t => t.SyncPoints.Any(sp => syncLines.Any(sl => sl == sp.SyncLine))).ToArray();
            foreach (AnalysisTask schedulerTask in parallels)
            {
                if (result.Contains(schedulerTask)) continue;
                // A task whose channel is busy with some task other than the one just started is
                // skipped.
                if (schedulerTask != null && busyTasks.Any(bt => bt != task && bt.StartChannel == schedulerTask.StartChannel)) continue;
                result.Add(schedulerTask);
                FindSynchronizedParallels(schedulerTask, freeActiveTasks, busyTasks, result);
            }
            // May add tasks a second time; callers remove repeats with Distinct.
            if (!parallels.Any(t => busyTasks.Any(bt => bt.StartChannel == t.StartChannel))) result.AddRange(parallels);
        }

        private void FindDeviceParallelTasks(AnalysisTask task, AnalysisTask[] freeActiveTasks, AnalysisTask[] busyTasks, List<AnalysisTask> result)
        {
            var dev = task.PeripheralDevice as IParallelAnalysesDevice;
            if (dev == null) return;
            var deviceBusyCount = busyTasks.Count(bt => bt.PeripheralDevice == dev);
            if (deviceBusyCount >= dev.MaxParallelsCount) return;
            // Free slots on the device, minus one reserved for task itself when it is not yet
            // running. For example, with MaxParallelsCount 3, one busy task, and task Processing:
            // 3-1-0=2.
            var toTakeCount = dev.MaxParallelsCount - deviceBusyCount - (task.Status == SchedulerTaskStatus.Processing ? 0 : 1);
            // Candidates must share both the device and the start channel, and are taken in list
            // order.
            var parallels = freeActiveTasks.Where(ft => ft != task && ft.PeripheralDevice == dev && ft.StartChannel == task.StartChannel).ToArray();

            for (var i = 0; i < Math.Min(toTakeCount, parallels.Length); i++)
            {
                var item = parallels[i];
                result.Add(item);
            }
        }

        private bool IsReadyTask(SchedulerTask task)
        {
            // Ready means active, in the default status, and either not yet run or not limited to
            // one run.
            return task.IsActive && task.Status == default(SchedulerTaskStatus) && (!task.Runned || !task.RunOnce);
        }

        private bool IsBusyTask(SchedulerTask task)
        {
            return task.IsActive && task.Status == SchedulerTaskStatus.Processing;
        }

        private void PrepareTasks(IEnumerable<SchedulerTask> tasks)
        {
            tasks.ToArray().ProcessAll(PrepareTask);
        }

        private void PrepareTask(SchedulerTask task)
        {
            // Order matters: the task is reset first, then prepared for the next analysis, and
            // analysis tasks also get PrepareAnalysis.
            task.Reset();
            task.PrepareToNextAnalysis(_schedulerEvent);
            var anlTask = task as AnalysisTask;
            if (anlTask == null) return;
            anlTask.PrepareAnalysis();
        }

        /// <summary>
        /// Like FindSynchronizedParallels, but over any task. It also adds tasks that a
        /// parallel-capable device can take, and appends task itself last.
        /// </summary>
        private void FindParallelTasks(ICollection<SchedulerTask> readyTasks, ICollection<SchedulerTask> busyTasks, SchedulerTask task, List<SchedulerTask> result)
        {
            var syncLines = _schedulerEvent.SyncLines.Where(sl => task.SyncPoints.Any(sp => sp.SyncLine == sl)).ToArray();
            var parallels = readyTasks.Where(t => t.SyncPoints.Any(sp => syncLines.Any(sl => sl == sp.SyncLine))).ToArray();
            foreach (var schedulerTask in parallels)
            {
                if (result.Contains(schedulerTask)) continue;
                if (schedulerTask is AnalysisTask && busyTasks.OfType<AnalysisTask>().Any(bt => bt.StartChannel == ((AnalysisTask)schedulerTask).StartChannel)) continue;
                result.Add(schedulerTask);
                FindParallelTasks(readyTasks, busyTasks, schedulerTask, result);
            }
            if (!parallels.OfType<AnalysisTask>().Any(t => busyTasks.OfType<AnalysisTask>().Any(bt => bt.StartChannel == t.StartChannel))) result.AddRange(parallels);
            
            foreach (var item in busyTasks.Concat(new[] { task }))
            {
                var anlTask = item as AnalysisTask;
                if (anlTask == null) continue;
 
                var dev = anlTask.PeripheralDevice as IParallelAnalysesDevice;
                if (dev == null) continue;

                // Free slots are counted from every Processing analysis task on the device, not
                // just busyTasks.
                var busyCount = _schedulerEvent.Tasks.OfType<AnalysisTask>().Count(t => t.Status == SchedulerTaskStatus.Processing && t.PeripheralDevice == dev);
                if (busyCount >= dev.MaxParallelsCount) continue;

                foreach (var svTask in readyTasks.OfType<AnalysisTask>().Where(t => t.PeripheralDevice == anlTask.PeripheralDevice).Take(dev.MaxParallelsCount - busyCount))
                {
                    // Tag records the task whose device this parallel task shares; Start clears
                    // it.
                    svTask.Tag = anlTask;
                    result.Add(svTask);  
                }
            }
            result.Add(task);
        }

        /// <summary>
        /// Вызывает остановку всех активных задач, прерывает обработку линий синхронизации
        /// </summary>
        public void Stop()
        {
            _stopPending = true;
            _isPaused = false;

            // Devices are gathered before the tasks stop, so each distinct device is stopped once
            // after its tasks and sync lines.
            var devices = _schedulerEvent.Tasks.OfType<AnalysisTask>().Select(t => t.PeripheralDevice).Distinct().ToArray();
            _schedulerEvent.Tasks.ProcessAll(ch => ch.Engine.Stop());
            _schedulerEvent.SyncLines.ProcessAll(sl => sl.Abort());
            devices.ProcessAll(d => d.Stop());
        }

        /// <summary>
        /// Ставит на паузу задачи дочерних устройств
        /// </summary>
        public void Pause()
        {
            _isPaused = true;
            // Only Processing tasks are paused. Ready tasks stay put because the loop waits on
            // _isPaused.
            _schedulerEvent.Tasks.Where(t => t.Status == SchedulerTaskStatus.Processing).ProcessAll(t => t.Engine.Pause());
        }

        protected virtual void RaiseFinished(SchedulerEventEngine obj)
        {
            // The handler is copied to a local so that an unsubscribe between the check and the
            // call cannot cause a null call.
            var handler = Finished;
            if (handler != null) handler(obj);
        }

        #region Методы анализа

        internal AnalysisTask SkippingTask 
        {
            get { return _skippingTask; }
            private set 
            { 
                _skippingTask = value;
                // Published on every change, including null, which every task start in ChargeNew
                // assigns.
                GlobalEvents.RaiseEvent("SchedulerTaskEngineSkipNextFlag", value);
            }
        }

        public bool SkipNextAnalysis(int startChannel)
        {
            // Only one skip can be pending. It is released when ChargeNew next starts a task.
            if (SkippingTask != null) return false;
            var task = _schedulerEvent.Tasks.OfType<AnalysisTask>().ToArray().Where(IsReadyTask).FirstOrDefault();
            if (task == null) return false;

            SkippingTask = task;
            // Missed takes the task out of IsReadyTask and counts as terminal for the charger
            // loop.
            task.Status = SchedulerTaskStatus.Missed;
            return true;
        }
        #endregion
    }
}
