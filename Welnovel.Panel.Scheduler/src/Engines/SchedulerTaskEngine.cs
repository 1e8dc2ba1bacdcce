/*
 * Runs one scheduler task on its own worker thread. Start marks the task Processing, then either
 * resumes a paused run or spawns Work and blocks until that thread signals that it is running.
 * Work repeats cycle steps while the task yields them and no stop is pending, calling ProcessTask
 * for each step; ProcessTask runs the task's sync points in a fixed phase order and can repeat the
 * step after an operator confirms a requested restart. Stop, Pause and Interrupt act through
 * shared flags that the worker polls, and Finished plus OnFinish report the end with a Finished,
 * Missed or Interrupted status.
 */
namespace Welnovel.Panel.Scheduler.Engines
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;

    using Welnovel.Converter.Logger;
    using Welnovel.Panel.Analysing;
    using Welnovel.Panel.Common;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives.Helpers;
    using Welnovel.Panel.Scheduler.Helpers;
    using Welnovel.Panel.Scheduler.Log;
    using Welnovel.Panel.Scheduler.Model;
    using Welnovel.Panel.Scheduler.Tasks.Analysis;

    /// <summary>
    /// Движок выполнения задачи.
    /// </summary>
    public class SchedulerTaskEngine
    {
        private static readonly object[] Syncs =
            new object[11]
                {
                    new object(),
                    new object(),
                    new object(),
                    new object(),
                    new object(),
                    new object(),
                    new object(),
                    new object(),
                    new object(),
                    new object(),
                    new object()
                };

        /// <summary>
        /// Задача.
        /// </summary>
        private readonly SchedulerTask _task;

        /// <summary>
        /// Событие окончания выполнения задачи.
        /// </summary>
        private readonly ManualResetEvent _finished = new ManualResetEvent(false);

        /// <summary>
        /// Событие запуска потока.
        /// </summary>
        private readonly ManualResetEvent _started = new ManualResetEvent(false);

        /// <summary>
        /// Вызов остановки процесса.
        /// </summary>
        private bool _stopPending;

        /// <summary>
        /// Set by Pause and cleared by Start and Stop; ProcessSyncPoint waits while it is true
        /// before each sync point, so a pause takes effect at the next sync point boundary rather
        /// than in the middle of work.
        /// </summary>
        private bool _isPaused;

        /// <summary>
        /// True while a worker thread owns the task: Start returns early while it is set, Work's
        /// finally clears it, and Stop also clears it so a later Start can launch a new thread.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Поток, в котором выполняется задача.
        /// </summary>
        private Thread _engineThread;

        /// <summary>
        /// Флаг перезапуска задачи
        /// </summary>
        internal bool _restartFlag;

        /// <summary>
        /// Задержка перезапуска
        /// </summary>
        private double _restartDelay;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SchedulerTaskEngine"/> .
        /// </summary>
        /// <param name="task">Задача.</param>
        public SchedulerTaskEngine(SchedulerTask task)
        {
            this._task = task;
        }

        /// <summary>
        /// Сбрасывает флаг остановки вычислений.
        /// </summary>
        internal void ResetStopPending()
        {
            this._stopPending = false;
        }

        #region Controling methods

        /// <summary>
        /// Запускает выполнение задачи.
        /// </summary>
        public void Start()
        {
            // Locking on the instance serialises concurrent Start calls, so only one of them can
            // pass the busy check and spawn a thread.
            lock (this)
            {
                // A paused run still has its worker alive, waiting in ProcessSyncPoint, so
                // resuming only clears the flag and raises OnResume; no new thread is started.
                bool wasPaused = this._isPaused;
                this.ResetStopPending();
                this._isPaused = false;

                this._task.Status = SchedulerTaskStatus.Processing;

                this._task.Runned = true;

                if (wasPaused)
                {
                    this.RaiseOnResume(this);
                    return;
                }

                // A worker that is running and not paused is left alone, and Start has then only
                // refreshed the status and flags it reads.
                if (this._isBusy)
                {
                    return;
                }

                // A thread left alive from a stopped run is aborted and waited for before the new
                // one starts, so two workers never walk the same task's sync points at once and the
                // old one's finally does not clear the busy flag and set Finished for the new run.
                if ((this._engineThread != null) && (this._engineThread.IsAlive))
                {
                    this._engineThread.Abort();
                    this._engineThread.Join();
                }

                this._isBusy = true;
                this.RaiseOnStart(this);
                // Finished is reset inside the lock before the thread exists, so anyone waiting on
                // it blocks until the finally of this run's Work sets it.
                this._finished.Reset();
            }

            // Reset before the thread is created, so the WaitOne below cannot return on a signal
            // left over from an earlier run.
            this._started.Reset();

            this._engineThread = PanelThreadHelper.StartThread(this.Work, "SchedulerTaskEngine");
            EventsLogger.Debug(this, "Ожидание запуска потока задачи...");
            // The caller is held until Work has set the status and signalled, so Start returns
            // only once the worker is actually executing.
            this._started.WaitOne();
            EventsLogger.Debug(this, "Поток задачи запущен...");
        }

        /// <summary>
        /// Занимается выполнением задачи.
        /// </summary>
        private void Work()
        {
            // Starts false and is overwritten by each ProcessTask, so only its value after the
            // last step decides the Missed status; it is nullable because ProcessSyncPoint treats
            // null like true.
            bool? isMissed = false;
            try
            {
                EventsLogger.Info(this, "Выполняем задачу {0}", this._task);
                this._task.Status = SchedulerTaskStatus.Processing;
                this._started.Set();

                // Each sample gets a fresh log event once per run, before any cycle step, and
                // ProcessSyncPoints refills those same events with sample details on every pass.
                var manager = SchedulerElementHelper.GetParent<SchedulerManager>(this._task);
                if ((manager != null) && (this._task is AnalysisTask))
                {
                    foreach (var info in ((AnalysisTask)this._task).SampleInfos)
                    {
                        info.LogEvent = manager.Log.NewEvent();
                    }
                }

                // GetNextCycleStep is evaluated before the stop check, so the task advances its
                // step even on the pass where the loop then exits because a stop is pending.
                while (this._task.GetNextCycleStep() && !this._stopPending)
                {
                    var customTask = this._task as AnalysisTask;
                    // For an analysis task with single actions, ProcessTask runs once per action
                    // cycle: two actions with CyclesCount 3 and 2 give five ProcessTask calls per
                    // cycle step. Any other task is processed once per step.
                    if ((customTask != null) && customTask.SingleActions.Any())
                    {
                        foreach (var action in customTask.SingleActions)
                        {
                            if (this._stopPending)
                            {
                                break;
                            }

                            action.Initialize();
                            for (int i = 0; i < action.CyclesCount; i++)
                            {
                                if (this._stopPending)
                                {
                                    break;
                                }

                                try
                                {
                                    // A non-empty preview is shown to the operator and the parent
                                    // manager is stopped; this relies on manager being non-null
                                    // whenever an analysis task has single actions.
                                    var preview = action.CycleStepPreview(i, customTask);
                                    if (!string.IsNullOrEmpty(preview))
                                    {
                                        MessageHelper.ShowMessage(
                                            preview,
                                            Ph.P(),
                                            null);
                                        manager.Stop();
                                    }

                                    this.ProcessTask(customTask, ref isMissed);
                                }
                                finally
                                {
                                    // The finally lets each action close its cycle even when
                                    // processing throws or the thread is aborted.
                                    action.CycleStepFinished(i, customTask);
                                }
                            }
                        }
                    }
                    else
                    {
                        this.ProcessTask(this._task, ref isMissed);
                    }
                }
            }
            finally
            {
                // Stop is checked first, so a stopped run reports Interrupted even if a sync point was
                // missed; Missed needs an explicit true from the last ProcessTask.
                this._isBusy = false;
                this._task.CurrentSyncPoint = null;
                this._task.Status = this._stopPending
                                        ? SchedulerTaskStatus.Interrupted
                                        : isMissed == true ? SchedulerTaskStatus.Missed : SchedulerTaskStatus.Finished;
                // Finished is set before OnFinish is raised, so OnFinish handlers already see the
                // engine as done.
                this._finished.Set();
                this.RaiseOnFinish(this);
                EventsLogger.Info(this, "Выполнение задачи {0} завершено", this._task);
            }
        }

        /// <summary>
        /// Производит выполнение задачи.
        /// </summary>
        /// <param name="task">Задача.</param>
        /// <param name="isMissed">Пропущена точка синхронизации.</param>
        private void ProcessTask(SchedulerTask task, ref bool? isMissed)
        {
            // Each call starts without a missed state, and the one-second sleep comes before the
            // first pass over the sync points.
            isMissed = false;
            Thread.Sleep(1000);

            // ProcessSyncPoints returns false when RestartCyceStep was called during the pass. If
            // the delay is below 0.1 minutes, the pass repeats at once without a prompt; for
            // example, a delay of 0 restarts straight away.
            while (!this.ProcessSyncPoints(this._task, out isMissed))
            {
                if (this._restartDelay < 0.1)
                {
                    continue;
                }
                
                int answer = 0;
                var customTask = this._task as AnalysisTask;
                if (customTask != null)
                {
                    customTask.PreRunMethod(false);
                }

                // The confirmation runs on the panel thread and its callbacks store 1 or 2 in
                // answer; its timeout is the restart delay in seconds, so 0.5 minutes gives 30.
                PanelThreadHelper.Invoke(
                    () =>
                        {
                            MessageHelper.Confirm(
                                "Будет выполнен повтор анализа.",
                                Ph.P(),
                                () =>
                                    {
                                        answer = 1;
                                    },
                                () =>
                                    {
                                        answer = 2;
                                    },
                                null,
                                (int)TimeSpan.FromMinutes(this._restartDelay).TotalSeconds);
                        });

                // The worker polls once a second until a choice arrives or a stop is pending.
                // Choice 1 runs the sync points again; a stop, choice 2 or a failed wait ends the
                // loop, and the step keeps the isMissed of its last pass.
                if (!WaitHelper.Wait(() => answer != 0, 1000, () => this._stopPending) || answer != 1)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Выполняет обработку точек синхронизации.
        /// </summary>
        /// <param name="task">Задача.</param>
        /// <param name="isMissed">Указывает, что точка синхронизации была пропущена.</param>
        // ReSharper disable once UnusedParameter.Local
        // ReSharper disable once FunctionComplexityOverflow
        private bool ProcessSyncPoints(SchedulerTask task, out bool? isMissed)
        {
            // parent only decides whether the samples' log events are filled.
            var parent = SchedulerElementHelper.GetParent<SchedulerManager>(task);
            isMissed = false;
            // Flag and delay are cleared at the start of every pass, so only a RestartCyceStep
            // call during this pass makes it return false; the cleared state is also broadcast
            // through GlobalEvents.
            this._restartFlag = false;
            GlobalEvents.RaiseEvent("SchedulerTaskEngineRestartFlag", this._restartFlag);
            this._restartDelay = 0;

            // Заполняем события лога для всех проб задачи
            if ((parent != null) && task is AnalysisTask)
            {
                foreach (var info in ((AnalysisTask)task).SampleInfos)
                {
                    FillLogEvent(info.LogEvent, info, (AnalysisTask)this._task);
                }
            }

            // Every point is reset both before and after the pass, so state from one step does not
            // carry into the next.
            task.SyncPoints.ProcessAll(point => point.Reset());
            // Each phase below removes the points it processes from this copy, so later phases see
            // only what remains and each point runs at most once per pass. Take a list A, B, S1,
            // C, S2, D where S1 and S2 are stage points and there are no pre-stage points: phase
            // one runs A and B, the next leading phase runs nothing, the stage phase runs S1 and
            // S2, and the last phase runs C and D.
            var syncPoints = task.SyncPoints.ToList();

            // Инициализация контроллеров
            foreach (var schedulerSyncPoint in syncPoints.TakeWhile(sp => !(sp is StageSchedulerSyncPoint)).ToArray())
            {
                syncPoints.Remove(schedulerSyncPoint);
                this.ProcessSyncPoint(schedulerSyncPoint, ref isMissed);
            }

            // Pre-stage points are taken from the remainder wherever they sit and run with
            // IsPreprocessing set; the finally clears it even when a point throws.
            var preStages = syncPoints.OfType<PreStageSchedulerSyncPoint>().ToArray();
            if (preStages.Any())
            {
                this._task.IsPreprocessing = true;
                try
                {
                    foreach (var sps in preStages)
                    {
                        syncPoints.Remove(sps);
                        this.ProcessSyncPoint(sps, ref isMissed);
                    }
                }
                finally
                {
                    this._task.IsPreprocessing = false;
                }
            }

            // Старт расчета, загрузки
            foreach (var schedulerSyncPoint in syncPoints.TakeWhile(sp => !(sp is StageSchedulerSyncPoint)).ToArray())
            {
                syncPoints.Remove(schedulerSyncPoint);
                this.ProcessSyncPoint(schedulerSyncPoint, ref isMissed);
            }

            var stages = syncPoints.OfType<StageSchedulerSyncPoint>().ToArray();
            if (stages.Any())
            {
                // All stage points run under a lock on the first stage point's peripheral channel,
                // so tasks sharing that channel do not interleave their stage phases; with no
                // channel a new object is locked, which excludes no other task.
                lock (stages[0].PeripheralChannel ?? new object())
                {
                    foreach (var sps in stages)
                    {
                        syncPoints.Remove(sps);
                        this.ProcessSyncPoint(sps, ref isMissed);
                    }
                }
            }

            // Ожидание результата и вывода
            foreach (var schedulerSyncPoint in syncPoints.ToArray())
            {
                syncPoints.Remove(schedulerSyncPoint);
                this.ProcessSyncPoint(schedulerSyncPoint, ref isMissed);
            }

            task.SyncPoints.ProcessAll(point => point.Reset());
            return !this._restartFlag;
        }

        /// <summary>
        /// Получает флаг перезапуска задачи.
        /// </summary>
        public bool RestartFlag
        {
            get
            {
                return this._restartFlag;
            }
        }

        /// <summary>
        /// Перезапуск задачи
        /// </summary>
        /// <param name="delay">Задержка</param>
        public void RestartCyceStep(double delay = 0)
        {
            // Only the flag and delay are set: the current pass still runs its remaining sync
            // points, and its false result then triggers the restart in ProcessTask. The delay is
            // in minutes, because ProcessTask converts it with TimeSpan.FromMinutes.
            this._restartFlag = true;
            this._restartDelay = delay;
            GlobalEvents.RaiseEvent("SchedulerTaskEngineRestartFlag", this._restartFlag);
        }

        /// <summary>
        /// Обрабатывает точку синхронизации.
        /// </summary>
        /// <param name="schedulerSyncPoint">Checkpoint.</param>
        /// <param name="isMissed">Указывает, что stage был пропущен.</param>
        // ReSharper disable once UnusedParameter.Local
        // ReSharper disable once FunctionComplexityOverflow
        private void ProcessSyncPoint(SchedulerSyncPoint schedulerSyncPoint, ref bool? isMissed)
        {
            // channelName is only used in the two debug log lines; for an analysis task,
            // PeripheralDevice and its Communication must be non-null.
            var anl = this._task as AnalysisTask;
            string channelName = anl == null
                                     ? this._task.GetType().Name
                                     : anl.PeripheralDevice.Communication.Channel == null
                                           ? anl.PeripheralDevice.Name
                                           : anl.PeripheralDevice.Communication.Channel.Name;

            EventsLogger.Debug(
                this,
                "Num {3} Vial {4} -> К.Т. {2}  <<{0}>> в режиме {1}",
                schedulerSyncPoint.Name,
                (isMissed ?? true) ? "ПРОПУСК" : "РАБОТА",
                channelName,
                this._task.Number,
                anl == null ? null : anl.CurrentVial == null ? null : (object)anl.CurrentVial.Number);

            // Once a stop is pending, a point is neither started nor finished, so the remaining
            // phases pass through quickly.
            if (this._stopPending)
            {
                return;
            }

            this._task.CurrentSyncPoint = schedulerSyncPoint;

            // Polls every 100 ms while paused, with a pending stop as the cancel condition; on a
            // false result the point is left without Start or Finish.
            if (!WaitHelper.Wait(() => !this._isPaused, 100, () => this._stopPending))
            {
                return;
            }

            if (this._stopPending)
            {
                return;
            }

            // Only pre-stage and stage points wait for a disconnected channel to come back; other
            // points go ahead while the device is offline.
            if (anl != null && anl.PeripheralDevice.Communication.Channel != null && !anl.PeripheralDevice.Communication.Channel.IsConnected)
            {
                if (schedulerSyncPoint is PreStageSchedulerSyncPoint
                    || schedulerSyncPoint is StageSchedulerSyncPoint)
                {
                    EventsLogger.Info(this, "Ожидаем подключения устройства {0}", anl.PeripheralDevice.Communication.Channel);
                    if (!WaitHelper.Wait(() => anl.PeripheralDevice.Communication.Channel.IsConnected,
                                         1000,
                                         () => this._stopPending))
                    {
                        return;
                    }
                }
            }

            // Start receives the missed state, with null counted as missed. isMissed is only set
            // from Work's result, so once one point in a pass is missed, later points in that pass
            // start in skip mode and their Work is not called.
            schedulerSyncPoint.Start(isMissed ?? true);

            if (isMissed == false)
            {
                try
                {
                    // A false result from Work marks this point, and with it the rest of the pass,
                    // as missed; any exception other than a thread abort is logged and counts as
                    // missed too.
                    isMissed = !schedulerSyncPoint.Work();
                }
                catch (ThreadAbortException)
                {
                    // A thread abort leaves isMissed as it was, and the runtime raises the abort
                    // again when this catch ends, so Finish below is not reached in that case.
                    EventsLogger.Info(this, "Поток движка задачи прерван.");
                }
                catch (Exception e)
                {
                    EventsLogger.Error(this, e, "{da50a816-4ae6-4fe4-9c43-c675c06802cb}");
                    isMissed = true;
                }
            }

            // Finish runs for every point that got past the waits, whether its Work succeeded, was
            // skipped or failed.
            schedulerSyncPoint.Finish();

            EventsLogger.Debug(
                this,
                "Num {3} Vial {4} <- К.Т. {2} <<{0}>> в режиме {1} завершено",
                schedulerSyncPoint.Name,
                (isMissed ?? true) ? "ПРОПУСК" : "РАБОТА",
                channelName,
                this._task.Number,
                anl == null ? null : anl.CurrentVial == null ? null : (object)anl.CurrentVial.Number);
        }

        /// <summary>
        /// Заполняет событие лога.
        /// </summary>
        /// <param name="event">Событие лога, которое нужно заполнить.</param>
        /// <param name="info">Информация о анализе.</param>
        /// <param name="task">Аналитическая задача, содержащая анализ.</param>
        private static void FillLogEvent(Event @event, AnalysisSampleInfo info, AnalysisTask task)
        {
            // event and task.CurrentVial must be non-null here; the event is filled again on every
            // pass, so its details follow the task's current vial.
            @event.Analyst = info.Analyst;
            @event.AsMethod = task.GetPeripheralModeText();
            @event.Channels = info.Channels;
            @event.Dilution = info.Dilution;
            @event.IsLastCalibration = info.IsLastDateMethod;
            @event.Level = info.CalibrationLevel;
            @event.Project = info.Project;
            @event.Method = info.Method;
            @event.IsSequenceSession = true;
            // The purpose enum value is stored as text produced by its type converter, so any
            // display names that the converter defines end up in the log.
            @event.Type = TypeDescriptor.GetConverter(typeof(AnalysisChromatogramPurpose)).ConvertToString(info.Purpose);
            @event.RunTime = info.AnalysisTime;
            @event.Vial = task.CurrentVial.Number.ToString() ?? "";
            @event.SampleName = info.SampleName;
            @event.SamplingDate = info.SamplingDate;
            @event.SamplingLocation = info.SamplingPlace;
            @event.Volume = task.PeripheralSettings.Volume;
            @event.Sampler = task.PeripheralPluginId;
        }

        /// <summary>
        /// Ожидание подключения
        /// </summary>
        /// <returns>Результат ожидания</returns>
        protected bool WaitConnection()
        {
            // Polls once a second until the parent manager's instrument reports a connection, with
            // a pending stop as the cancel condition; the task must have a SchedulerManager
            // parent.
            return WaitHelper.Wait(() => SchedulerElementHelper.GetParent<SchedulerManager>(this._task).Instrument.IsConnected, 1000, () => this._stopPending);
        }

        /// <summary>
        /// Получает событие окончания выполнения задачи.
        /// </summary>
        public ManualResetEvent Finished
        {
            // Чтение свойств
            get
            {
                return this._finished;
            }
        }

        /// <summary>
        /// Получает значение, показывающее, что нужно остановить выполнение задачи.
        /// </summary>
        internal bool StopPending
        {
            // Чтение свойств
            get
            {
                return this._stopPending;
            }
        }

        /// <summary>
        /// Останавливает выполнение задачи.
        /// </summary>
        public void Stop()
        {
            // The pause flag is cleared first, so a worker waiting in the pause loop wakes up and
            // sees the stop. Stop does not take the lock or wait for the thread; Finished signals
            // the actual end.
            this._isPaused = false;
            if (this._task.Status == SchedulerTaskStatus.Processing)
            {
                // Interrupting is only a transitional status, and Work's finally later sets the
                // final Interrupted status.
                this._task.Status = SchedulerTaskStatus.Interrupting;
            }

            this._stopPending = true;
            this.RaiseOnStop(this);
            // Clearing busy here lets a Start issued before the worker exits launch a new thread,
            // which then aborts and joins the old one.
            this._isBusy = false;
        }

        /// <summary>
        /// Приостанавливает выполнение задачи.
        /// </summary>
        public void Pause()
        {
            // Takes effect when the worker reaches its next sync point; a point already inside
            // Work keeps running.
            this._isPaused = true;
            this.RaiseOnPause(this);
        }

        /// <summary>
        /// Происходит при запуске движка задачи.
        /// </summary>
        public event Action<SchedulerTaskEngine> OnStart;

        /// <summary>
        /// Вызывает <see cref="OnStart"/> .
        /// </summary>
        /// <param name="obj">Объект.</param>
        protected virtual void RaiseOnStart(SchedulerTaskEngine obj)
        {
            // Handlers run synchronously on the calling thread, and for OnStart that means inside
            // Start's lock.
            Action<SchedulerTaskEngine> temp = this.OnStart;
            if (temp != null)
            {
                temp(obj);
            }
        }

        /// <summary>
        /// Происходит при остановке движка задачи.
        /// </summary>
        public event Action<SchedulerTaskEngine> OnStop;

        /// <summary>
        /// Вызывает <see cref="OnStop"/> .
        /// </summary>
        /// <param name="obj">Объект.</param>
        protected virtual void RaiseOnStop(SchedulerTaskEngine obj)
        {
            Action<SchedulerTaskEngine> temp = this.OnStop;
            if (temp != null)
            {
                // Raised on the thread that called Stop, before Work has necessarily ended.
                temp(obj);
            }
        }

        /// <summary>
        /// Происходит при приостановке выполнения задачи.
        /// </summary>
        public event Action<SchedulerTaskEngine> OnPause;

        /// <summary>
        /// Вызывает <see cref="OnPause"/> .
        /// </summary>
        /// <param name="obj">Объект.</param>
        protected virtual void RaiseOnPause(SchedulerTaskEngine obj)
        {
            Action<SchedulerTaskEngine> temp = this.OnPause;
            if (temp != null)
            {
                temp(obj);
            }
        }


        /// <summary>
        /// Происходит при возобновлении выполнения задачи.
        /// </summary>
        public event Action<SchedulerTaskEngine> OnResume;

        /// <summary>
        /// Вызывает <see cref="OnResume"/> .
        /// </summary>
        /// <param name="obj">Объект.</param>
        protected virtual void RaiseOnResume(SchedulerTaskEngine obj)
        {
            Action<SchedulerTaskEngine> temp = this.OnResume;
            if (temp != null)
            {
                // Raised from Start while its lock is held, and no new worker thread is started
                // for a resume.
                temp(obj);
            }
        }


        /// <summary>
        /// Происходит при завершении выполнения задачи.
        /// </summary>
        public event Action<SchedulerTaskEngine> OnFinish;

        /// <summary>
        /// Вызывает <see cref="OnFinish"/> .
        /// </summary>
        /// <param name="obj">Объект.</param>
        protected virtual void RaiseOnFinish(SchedulerTaskEngine obj)
        {
            Action<SchedulerTaskEngine> temp = this.OnFinish;
            if (temp != null)
            {
                // Raised on the worker thread from Work's finally, after the final status is set
                // and Finished is signalled.
                temp(obj);
            }
        }

        /// <summary>
        /// Прерывание анализа
        /// </summary>
        /// <returns>Возможно ли прерывание</returns>
        public bool Interrupt()
        {
            var task = this._task as AnalysisTask;
            if (task == null)
            {
                return false;
            }

            // Only an analysis task whose current sync point has this particular id can be
            // interrupted; CurrentSyncPoint must be non-null here.
            if (task.CurrentSyncPoint.Id != "{ff86b2e3-d407-40f6-a1d0-99f7fad4e5bf}")
            {
                return false;
            }

            this.Stop();

            // The global skipping flag is set only after Stop has marked the task as interrupting.
            GlobalFlagsManager.Instance.IsSkippingTask = true;

            return true;
        }

        #endregion
    }
}
