/*
 * Runs one scheduler model from start to finish. Start checks the plan on a pool thread and hands
 * off to StartInternal, which resets state and starts the SchedulerWork thread. That thread polls
 * once a second for the next due event and starts that event's engine. Events are chosen by
 * GetNextEvent, or in ordered mode by GetNextEventEx after SortEvents has put time and calendar
 * events in time order. Stop and Pause work through the _stopPending flag and the scheduler's
 * IsBusy and IsPaused flags, which Start and StartInternal read to decide whether to resume or
 * restart. When the loop ends, the worker releases processors, resets sync points and may offer to
 * power down the chromatograph and the computer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Welnovel.Chromatogram.Model;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Properties;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Converter.Logger;
using Welnovel.PeripheryPlugin.Common;
using MethodHelper = Welnovel.Panel.Analysing.Helpers.MethodHelper;
using Process = System.Diagnostics.Process;

namespace Welnovel.Panel.Scheduler.Engines
{
    /// <summary>
    /// Its only state of its own is the stop flag. Everything else it reads and writes lives on the
    /// scheduler model and on the SchedulerManager found as that model's parent, so most methods
    /// look that manager up again.
    /// </summary>
    public class SchedulerEngine
    {
        #region Fields

        /// <summary>
        /// The model being run. Its IsBusy, IsPaused, CurrentEvent and Events are shared between
        /// the UI-side calls (Start, Stop, Pause) and the worker thread.
        /// </summary>
        private readonly Model.Scheduler _scheduler;
        /// <summary>
        /// Stop sets this flag, and Start and StartInternal clear it. The worker loop, the wait for
        /// running analyses and the end-of-run power prompts all check it, so a stop both ends the
        /// loop and suppresses those prompts.
        /// </summary>
        private bool _stopPending;

        #endregion

        #region Constructors and Destructors

        public SchedulerEngine(Model.Scheduler scheduler)
        {
            _scheduler = scheduler;
        }

        #endregion

        #region Properties

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// True when at least one active task sits in an active event; an active task inside an
        /// inactive event does not count. Start uses it to refuse an empty plan, and SchedulerWork
        /// uses it to end the loop once nothing is left to run.
        /// </summary>
        private bool IsAnyActiveTasks()
        {
            return _scheduler.Events.Where(e => e.IsActive).SelectMany(e => e.Tasks.Where(t => t.IsActive)).Any();
        }
        
        //если для события нужно запустить метод до старта (анализ - первое событие - какое условие расчета - нужно запустить метод и дождаться готовности хрома)
        private void RunMethodBeforeStart()
        {
            // Uses the same selector that SchedulerWork uses later, so the prepared event is the
            // one that would be picked right now. If nothing is due yet, the selector returns null
            // and no method is run.
            var se = _scheduler.Settings.OrderedMode ? GetNextEventEx() : GetNextEvent();
            if (se != null) se.Engine.RunMethodBeforeStart();
        }
        
        /// <summary>
        /// Returns at once, and all work runs on a pool thread. A start while busy and not paused
        /// is only logged, and a start while paused resumes the current event. Otherwise the plan
        /// goes through a chain of checks; each failing check shows a message and returns before
        /// StartInternal is queued.
        /// </summary>
        public void Start(bool resetEvents = true)
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
                                                    {
                                                        if (_scheduler.IsBusy && !_scheduler.IsPaused)
                                                        {
                                                            EventsLogger.Info(this,
                                                                           "Попытка запустить второй планировщик!!!");
                                                            return;
                                                        }
                                                        // Resuming skips every check below and leaves IsBusy
                                                        // as it is, since the run never ended.
                                                        if (_scheduler.IsPaused)
                                                        {
                                                            _scheduler.IsPaused = false;
                                                            _scheduler.CurrentEvent.Engine.Start();
                                                            return;
                                                        }
                                                        if (resetEvents)
                                                            EnumerableHelper.ProcessAll(_scheduler.Events, e => e.Reset());
                                                        // IsBusy is raised only while the checks run. The
                                                        // finally block lowers it again, and SchedulerWork
                                                        // raises it for the real run.
                                                        _scheduler.IsBusy = true;
                                                        try
                                                        {
                                                            _stopPending = false;
                                                            var manager = SchedulerElementHelper.GetParent<SchedulerManager>(_scheduler);
                                                            // The first event's method is prepared only when no
                                                            // channel is in the Analysis stage. Otherwise the
                                                            // user is asked further down whether to wait for
                                                            // those analyses or stop them.
                                                            if (((IMultipleStartInstrument) manager.Instrument).Stage.All(
                                                                    s => s != InstrumentStage.Analysis))
                                                                RunMethodBeforeStart();
                                                            // Stop may have been called while the method was
                                                            // being prepared. Leaving here also runs the finally
                                                            // block, so IsBusy drops back.
                                                            if (_stopPending) return;
                                                            // Runned is cleared on every task of every event,
                                                            // active or not. The checks below look only at
                                                            // active analysis tasks of active events.
                                                            var tasks = _scheduler.Events.SelectMany(se => se.Tasks).ToArray();
                                                            var analysisTasks =
                                                                _scheduler.Events.Where(e => e.IsActive).SelectMany(e => e.Tasks).Where(
                                                                    t => t.IsActive).ToArray().OfType<
                                                                        AnalysisTask>().ToArray();
                                                            EnumerableHelper.ProcessAll(tasks, t => t.Runned = false);

                                                            StoreManager.StoreSettings(
                                                                this, manager.Profile);

                                                            EventsLogger.Info(this, "Старт планировщика.");
                                                            PanelLog.InfoMessage(
                                                                Resources.SchedulerEngine_Start);

                                                            if (!IsAnyActiveTasks())
                                                            {
                                                                MessageHelper.ShowMessage(Resources.NoActiveTasks, Ph.P());
                                                                EventsLogger.Error(this,
                                                                               new Exception(
                                                                                   "Ошибка. Нет ни одной активной задачи. Планировщик остановлен."));
                                                                return;
                                                            }

                                                            dynamic instrument =
                                                                SchedulerElementHelper.GetParent<SchedulerManager>(
                                                                    _scheduler).Instrument;
                                                            // The instrument is handled as dynamic, and the
                                                            // reflection test makes an instrument without an
                                                            // IsFakeConnected property count as really
                                                            // connected. A fake connection skips the method file
                                                            // check and the project check.
                                                            var isFakeConnected =
                                                                instrument.GetType().GetProperty("IsFakeConnected") != null &&
                                                                instrument.IsFakeConnected;
                                                            // Only the first sample info of each analysis task
                                                            // is checked for an instrument method file, and one
                                                            // missing file stops the whole start.
                                                            if (!isFakeConnected && analysisTasks.Any(
                                                                    t =>
                                                                    !File.Exists(
                                                                        MethodHelper.GetInstrumentMethodFileName(
                                                                            t.SampleInfos[0]))))
                                                            {
                                                                MessageHelper.ShowMessage(
                                                                   Resources.
                                                                       AnalysesWithoutInstrumentMethod, Ph.P());
                                                                return;
                                                            }

                                                            //проверка методов анализов
                                                            var msdSupport = SchedulerElementHelper.GetParent<SchedulerManager>(
                                                                   _scheduler).Instrument as IMsdSupport;

                                                            // Only instruments implementing IMsdSupport get
                                                            // their methods checked. Each task's method is
                                                            // loaded and its mode read; a non-empty string from
                                                            // CheckMethod is shown as the error, and the start
                                                            // stops at the first failing task.
                                                            if (msdSupport != null)
                                                            {
                                                                foreach (AnalysisTask task in analysisTasks)
                                                                {
                                                                    ChromatogramPackage package;
                                                                    ChromatogramPackage method;
                                                                    SchedulerAnalysisPreparer.
                                                                        GetMethod(task, task.SampleInfos[0],
                                                                                  out package, out method);

                                                                    string mode = null;
                                                                    MethodHelper.GetMode(method, out mode);

                                                                    var str = msdSupport.CheckMethod(mode);

                                                                    if (!string.IsNullOrEmpty(str))
                                                                    {
                                                                        // The method is named by the file name of its
                                                                        // chromatogram provider, with an empty string used
                                                                        // when the provider is null.
                                                                        MessageHelper.ShowMessage(
                                                                            string.Format(
                                                                                Resources.MethodContainsError,
                                                                                Path.GetFileNameWithoutExtension(
                                                                                    method.Chromatogram.Provider??""), str), Ph.P()); 
                                                                        return;
                                                                    }
                                                                }
                                                            }



                                                            // Unlike the checks above, peripheral errors are
                                                            // gathered across all tasks and shown together in
                                                            // one message.
                                                            var errors = new StringBuilder();
                                                            foreach (var task in analysisTasks)
                                                            {
                                                                // TroublesCount starts from zero for each analysis
                                                                // task. SchedulerWork clears it again when the run
                                                                // ends.
                                                                task.TroublesCount = 0;
                                                                //соберем пробирки и проверим каждую
                                                                var vials = Vial.Compile(task.Vials);
                                                                if (vials.Count > 0)
                                                                {

                                                                    foreach (var vial in vials)
                                                                    {
                                                                        try
                                                                        {
                                                                            task.PeripheralSettings.VialNumber = vial.Number;
                                                                            task.PeripheralDevice.GetStages(task.PeripheralSettings);
                                                                        }
                                                                        catch (Exception ex)
                                                                        {
                                                                            // A PeripheryException with parameters carries a
                                                                            // format string in Message, so the parameters are
                                                                            // filled into it. Any other exception contributes
                                                                            // its plain message.
                                                                            if (ex is PeripheryException && ((PeripheryException) ex).Parameters!=null && ((PeripheryException) ex).Parameters.Length>0)
                                                                                errors.AppendLine(string.Format(((PeripheryException)ex).Message, ((PeripheryException)ex).Parameters));
                                                                            else errors.AppendLine(ex.Message);
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    try
                                                                    {
                                                                        // With no vials compiled, the task's peripheral
                                                                        // settings are checked once as they stand.
                                                                        task.PeripheralDevice.GetStages(task.PeripheralSettings);
                                                                    }

                                                                    catch (Exception ex)
                                                                    {
                                                                        if (ex is PeripheryException && ((PeripheryException)ex).Parameters != null && ((PeripheryException)ex).Parameters.Length > 0)
                                                                            errors.AppendLine(string.Format(((PeripheryException)ex).Message, ((PeripheryException)ex).Parameters));
                                                                        else errors.AppendLine(ex.Message);
                                                                    }
                                                                }
                                                            }
                                                            if (errors.Length>0) //если есть ошибки просто показываем их и все
                                                            {
                                                                // The collected lines are framed by a heading
                                                                // followed by a blank line, and a closing line
                                                                // saying the plan cannot run, all shown as one
                                                                // message.
                                                                errors.Insert(0,Resources.ErrorsDetected + "\r\n\r\n");
                                                                errors.AppendLine();
                                                                errors.AppendLine(Resources.PlanExecutionIsImpossible);
                                                                MessageHelper.ShowMessage(errors.ToString(), Ph.P());
                                                                return;
                                                            }

                                                            // Every sample info of a task is checked here, not
                                                            // just the first. Any one without a project blocks
                                                            // the start, unless the connection is fake.
                                                            if (!isFakeConnected && analysisTasks.Any(t=>t.SampleInfos.Any(si=>String.IsNullOrEmpty(si.Project))))
                                                            {
                                                                MessageHelper.ShowMessage(Resources.AnalysesWithoutProject, Ph.P());
                                                                return;
                                                            }
                                                            
                                                            // When some channel is still in the Analysis stage,
                                                            // the user is asked to wait for it or stop it
                                                            // instead of the plan starting straight away.
                                                            if (!_scheduler.IsPaused && ((IMultipleStartInstrument)manager.Instrument).Stage.Any(
                                                                    s => s == InstrumentStage.Analysis))
                                                            {
                                                                // time ends up as the largest remaining time across
                                                                // analysing channels. For channel i it is
                                                                // GetAnalysisTime of the 1-based channel i+1 minus
                                                                // Time[i] in minutes. For example, channels with 12
                                                                // − 9.5 = 2.5 and 30 − 29 = 1 give 2.5.
                                                                double time = 0;
                                                                for (var i = 0; i < ((IMultipleStartInstrument)manager.Instrument).Stage.Length; i++)
                                                                {
                                                                    if (((IMultipleStartInstrument)manager.Instrument).Stage[i] == InstrumentStage.Analysis)
                                                                    {
                                                                        double tim = (((IMultipleStopSource)manager.Instrument).GetAnalysisTime(i+1) - ((IMultipleStopSource)manager.Instrument).Time[i].TotalMinutes);
                                                                        if (tim > time)
                                                                            time = tim;
                                                                    }
                                                                }
                                                                // The prompt's last argument is the larger of time ×
                                                                // 60 and 10, so 2.5 gives 150 and 0.1 gives 10. The
                                                                // second callback stops every channel still in
                                                                // Analysis and then starts the plan.
                                                                PanelThreadHelper.Invoke(() => MessageHelper.Confirm(Resources.WaitForCurrentAnalysisFinish, Ph.P(), () =>
                                                                    {
                                                                        MessageHelper.PopupMessage(Resources.SchedulerEngine_PlanAfterAnalysisFinished, Ph.P());
                                                                        // Choosing to wait starts the plan at once and
                                                                        // leaves the waiting to SchedulerWork, which polls
                                                                        // until every channel has left the Analysis stage.
                                                                        PanelThreadHelper.QueueUserWorkItem(() => StartInternal(resetEvents));
                                                                    }, () =>
                                                                        {
                                                                            // Stopping and the later start run on a pool thread,
                                                                            // keeping the instrument calls out of the prompt
                                                                            // callback. Stop takes 1-based channel numbers,
                                                                            // hence channel + 1.
                                                                            PanelThreadHelper.QueueUserWorkItem(() =>
                                                                                {
                                                                                    //останавливаем текущие анализы и запускаем план
                                                                                    for (var channel = 0; channel < manager.Instrument.StartChannelsCount; channel++)
                                                                                    {
                                                                                        if (((IMultipleStartInstrument)manager.Instrument).Stage[channel] == InstrumentStage.Analysis)
                                                                                            ((IMultipleStartInstrument)manager.Instrument).Stop(channel + 1);
                                                                                    }
                                                                                    StartInternal(resetEvents);
                                                                                });
                                                                        }, null,
                                                                Convert.ToInt32(Math.Max(time*60,10))));
                                                                // Returning here skips the StartInternal queued at
                                                                // the end of this method, because each of the two
                                                                // callbacks queues its own.
                                                                return;
                                                                
                                                            }
                                                        }
                                                        finally
                                                        {
                                                            // A pause set in the meantime keeps IsBusy raised.
                                                            // Otherwise the flag drops whether the checks passed
                                                            // or failed.
                                                            if (!_scheduler.IsPaused)
                                                            {
                                                                _scheduler.IsBusy = false;
                                                            }
                                                        }
                                                        // Reached only when every check passed and no
                                                        // channel was analysing. StartInternal then runs on
                                                        // yet another pool thread.
                                                        PanelThreadHelper.QueueUserWorkItem(() => StartInternal(resetEvents));
                                                    });
        }

        /// <summary>
        /// Reads and clears IsPaused and clears the stop flag first. A paused scheduler just
        /// resumes its current event; otherwise devices are started, events are reset and the
        /// SchedulerWork thread is created.
        /// </summary>
        private void StartInternal(bool resetEvents=true)
        {
            var manager = SchedulerElementHelper.GetParent<SchedulerManager>(_scheduler);
            var pausedStart = _scheduler.IsPaused;
            _scheduler.IsPaused = false;
            _stopPending = false;
            if (pausedStart)
            {
                if (_scheduler.CurrentEvent != null) _scheduler.CurrentEvent.Engine.Start();
                return;
            }

            // ConnectedDevices is enumerated as key–value pairs, and each key is started.
            EnumerableHelper.ProcessAll(manager.ConnectedDevices, d => d.Key.Start());

            // A full reset also clears each calibration's collected analyses. Without it, only
            // events left in Processing are reset, so finished events stay finished and the plan
            // carries on where it stopped.
            if (resetEvents)
            {
                EnumerableHelper.ProcessAll(_scheduler.Calibrations.Items, c => c.Analyses.Clear());
                EnumerableHelper.ProcessAll(_scheduler.Events, e => e.Reset());
            }
                
            else EnumerableHelper.ProcessAll(_scheduler.Events.Where(e=>e.Status==SchedulerEventStatus.Processing), e => e.Reset());
        

            //если включен режим маркированного старта - при старте планировщика все события приходят в ожидание
            if (!_scheduler.Settings.OrderedMode)
                EnumerableHelper.ProcessAll(
                    _scheduler.Events.Where(e => e.IsActive && (e.IsTimeEvent || e.IsCalendarEvent) && e.TimeOfDay < DateTime.Now.TimeOfDay),
                    e => e.Status = SchedulerEventStatus.Finished);
            // The worker starts after the resets above. When ordered mode is off, its first
            // selection already sees active time and calendar events whose time of day has passed
            // marked Finished, so they do not all fire at once.
            PanelThreadHelper.StartThread(SchedulerWork, "SchedulerEngine");
        }

        /// <summary>
        /// An emergency stop pauses the event engines instead of stopping them, so events keep
        /// their state. A normal stop asks each event engine to stop. Either way, the flag ends the
        /// worker loop on its next pass.
        /// </summary>
        public void Stop(bool emegencyStop = false)
        {
            EventsLogger.Info(this, "Принудительная остановка планировщика");
            PanelLog.InfoMessage(Resources.SchedulerEngine_Stop);
            _stopPending = true;
            // IsPaused is cleared before the emergency path calls Pause. After a normal stop, a
            // later Start is therefore not treated as a resume.
            _scheduler.IsPaused = false;
            if (emegencyStop)
            {
                Pause();
            }
            else
            {
                EnumerableHelper.ProcessAll(_scheduler.Events, es => es.Engine.Stop());
            }
        }

        /// <summary>
        /// Does nothing unless a run is in progress. Pausing is refused while no task anywhere is
        /// Processing, which covers start-up before the first task begins. Otherwise IsPaused is
        /// raised and each event engine is paused; Start or StartInternal later resumes through
        /// CurrentEvent.
        /// </summary>
        public void Pause()
        {
            EventsLogger.Info(this, "Пауза планировщика");
            PanelLog.InfoMessage(Resources.SchedulerEngine_Pause);
            if (_scheduler.IsBusy)
            {
                if (_scheduler.Events.SelectMany(e => e.Tasks).All(t => t.Status != SchedulerTaskStatus.Processing))
                {
                    MessageHelper.PopupMessage("Инициализация планировщика. Пауза не возможна.", Ph.P());
                    return;
                }
                _scheduler.IsPaused = true;
                EnumerableHelper.ProcessAll(_scheduler.Events, es => es.Engine.Pause());
            }
        }

        public void Abort()
        {
        }

        /// <summary>
        /// Body of the "SchedulerEngine" thread. The try/finally split means the teardown runs on
        /// every exit, including the early return while waiting for running analyses.
        /// </summary>
        private void SchedulerWork()
        {
            var manager = SchedulerElementHelper.GetParent<SchedulerManager>(_scheduler);
            if (manager == null) return;
            // An instrument implementing ILcSupport with IsLc set has its sequence started here
            // and stopped in the finally block.
            var empInstrument = manager.Instrument as ILcSupport;
            try
            {
                EventsLogger.Info(this, "Запуск потока планировщика");
                _scheduler.IsBusy = true;

                if (empInstrument != null && empInstrument.IsLc)
                {
                    empInstrument.StartSequence();
                }
                manager.CreateNewLog();

                // The wait keeps polling until no channel is in Analysis, and it also checks the
                // stop flag. A false result leaves the method, and the finally block tears down.
                if (((IMultipleStartInstrument)manager.Instrument).Stage.Any(s => s == InstrumentStage.Analysis))
                {
                    //ждем пока все каналы не станут простаивать
                    if (!Welnovel.Panel.Common.Helpers.WaitHelper.Wait(
                        () => ((IMultipleStartInstrument)manager.Instrument).Stage.All(s => s != InstrumentStage.Analysis), 1000,
                        () => _stopPending))
                        return;
                }
                // Processors are locked and cleared before the first event runs, and released in
                // the finally block.
                TakeProcessors();
                while (!_stopPending)
                {
                    // The one-second sleep sets the polling rate both for event selection and for
                    // noticing a stop.
                    Thread.Sleep(1000);
                    _scheduler.CurrentEvent = _scheduler.Settings.OrderedMode ? GetNextEventEx() : GetNextEvent();
                    // When no event is due, a cycled scheduler keeps polling until stopped. A
                    // non-cycled one ends only when every active event is Finished, and otherwise
                    // waits, for example for a time event later in the day.
                    if (_scheduler.CurrentEvent == null)
                    {
                        if (_scheduler.IsCycled)
                        {
                            continue;
                        }
                        if (_scheduler.Events.Where(e => e.IsActive).All(e => e.Status == SchedulerEventStatus.Finished))
                        {
                            break;
                        }
                        continue;
                    }

                    // Tasks can be deactivated during a run, so the loop ends as soon as no active
                    // task remains in any active event.
                    if (!IsAnyActiveTasks())
                    {
                        break;
                    }
                    // Each selected event opens a new sequence in the run log, named after it. Its
                    // engine is then started Cycles times; zero cycles start nothing.
                    manager.Log.NewSequence(_scheduler.CurrentEvent.Name);
                    for (var i = 0; i < _scheduler.CurrentEvent.Cycles; ++i)
                    {
                        // The selectors' cycled reset reads LastExecutingDate to leave out time
                        // events already run today.
                        _scheduler.CurrentEvent.LastExecutingDate = DateTime.Now;
                        _scheduler.CurrentEvent.Engine.Start();
                    }
                }
            }
            finally
            {
                // Sync points of every task are reset whether the loop ended normally, by stop, or
                // by an exception.
                SchedulerWorkFinished();
                foreach (var task in _scheduler.Events.SelectMany(e => e.Tasks))
                {
                    task.TroublesCount = 0;
                }
                _scheduler.IsBusy = false;

                if (empInstrument != null && empInstrument.IsLc)
                {
                    empInstrument.StopSequence();
                }
                ReleaseProcessors();
                manager.Log.Dispose();
                // The cached sample info is cleared for each channel not analysing; a channel
                // still in Analysis keeps its entry.
                for (int i = 0; i < ((IMultipleStartInstrument)manager.Instrument).Stage.Length; i++)
                {
                    if (((IMultipleStartInstrument)manager.Instrument).Stage[i] != InstrumentStage.Analysis)
                    {
                        SampleInfoCache.SetSampleInfo(i, null);     
                    }
                }
                
               // The power-down prompts appear only when the run ended without Stop. The flag is
               // checked again inside each invoked block because Stop can arrive in between.
               if (!_stopPending)
                {
                    // The event makes the worker wait until the chromatograph question is
                    // answered, either way, so the computer question never appears before it. With
                    // that setting off, the event is set at once.
                    var ev = new ManualResetEvent(false);
                    ev.Reset();
                    PanelThreadHelper.Invoke(() =>
                                                 {
                                                     if (!_stopPending)
                                                     {
                                                         if (_scheduler.Settings.SwitchOffChromatograph)
                                                         {
                                                             MessageHelper.Confirm(Resources.SchedulerEngine_SchedulerWork_Выключить_хроматограф_,
                                                                 Ph.P(),() =>
                                                                     {
                                                                         TurnOffChromatograph();
                                                                         ev.Set();
                                                                     },()=>
                                                                          {
                                                                              ev.Set();
                                                                          });
                                                         }
                                                         else ev.Set();
                                                     }
                                                     else ev.Set();
                                                 });
                    ev.WaitOne();
                    // No wait follows this prompt, unlike the one above, so the worker goes on to
                    // log and store settings while it is open.
                    PanelThreadHelper.Invoke(() =>
                                                 {
                                                     if (!_stopPending)
                                                     {
                                                         if (_scheduler.Settings.SwitchOffComputer)
                                                         {
                                                             MessageHelper.Confirm(Resources.SchedulerEngine_SchedulerWork_Выключить_Компьютер_,
                                                                 Ph.P() ,() =>
                                                                     {
                                                                         TurnOffComputer();
                                                                     },()=>{});
                                                         }
                                                     }
                                                 });
                }

                EventsLogger.Info(this,"планировщик завершил работу");

                // Settings are stored at the end of every run, as they were at the start.
                StoreManager.StoreSettings(this, manager.Profile);
                PanelLog.InfoMessage(Resources.SchedulerEngine_SchedulerWorkFinished);
                
            }
        }

        /// <summary>
        /// Switches off power, passing false, on instruments implementing IPowerSupport, and stops
        /// the MSD on those implementing IMsdSupport; one instrument may do both. Any exception is
        /// logged and swallowed so the teardown continues.
        /// </summary>
        private void TurnOffChromatograph()
        {
            try
            {
                var manager = SchedulerElementHelper.GetParent<SchedulerManager>(_scheduler);
                if (manager == null) return;
                EventsLogger.Info(this, "Выключаем хроматограф согласно настроек планировщика");
                var power = manager.Instrument as IPowerSupport;
                if (power != null)
                {
                    power.SwitchOff(false);
                }

                var msd = manager.Instrument as IMsdSupport;
                if (msd != null)
                {
                    msd.MsdProcessor.StopMsd();
                }
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{8136534D-FBB1-4483-8FD9-BCF58E866B71}");   
            }
            
        }

        /// <summary>
        /// Runs a forced shutdown with zero delay through cmd. A failure to start the process is
        /// only logged.
        /// </summary>
        private void TurnOffComputer()
        {
            try
            {
                EventsLogger.Info(this, "Выключаем компьютер согласно настроек планировщика");
                Process.Start("cmd", "/c shutdown -s -f -t 00");
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{26439CC1-B693-4AE8-9DB6-92AD86F18B58}");
            }
        }

        /// <summary>
        /// Every processor is locked and detached from any package and scheduler before the run.
        /// </summary>
        private void TakeProcessors()
        {
            EnumerableHelper.ProcessAll(SchedulerElementHelper.GetParent<SchedulerManager>(_scheduler).AnalysisProcessorManager.Processors, p =>
                                                                                                                                                {
                                                                                                                                                    p.IsLocked = true;
                                                                                                                                                    p.AnalysisPackage = null;
                                                                                                                                                    p.Scheduler = null;
                                                                                                                                                    p.GetIsAnalysis(); //update I/O
                                                                                                                                                });
        }

        /// <summary>
        /// Only permanent processors end up unlocked; the others stay locked after the run. Both
        /// kinds lose their package and scheduler.
        /// </summary>
        private void ReleaseProcessors()
        {
            EnumerableHelper.ProcessAll(SchedulerElementHelper.GetParent<SchedulerManager>(_scheduler).AnalysisProcessorManager.Processors, p =>
                                                                                                                                                {
                                                                                                                                                    p.IsLocked = !p.IsPermanent;
                                                                                                                                                    p.AnalysisPackage = null;
                                                                                                                                                    p.Scheduler = null;
                                                                                                                                                });
        }

        /// <summary>
        /// Resets every sync point of every task. It is called at the end of a run and by the
        /// selectors whenever a cycled round starts over.
        /// </summary>
        private void SchedulerWorkFinished()
        {
            EnumerableHelper.ProcessAll(_scheduler.Events.SelectMany(e => e.Tasks).SelectMany(t => t.SyncPoints), sp => sp.Reset());
        }

        /// <summary>
        /// Selector used outside ordered mode, picking from active Waiting events. A cycled
        /// scheduler first restarts finished rounds. A due time or calendar event then wins over a
        /// ready event; otherwise the first ready event is returned. Exceptions are logged and
        /// treated as no event.
        /// </summary>
        private SchedulerEvent GetNextEvent()
        {
            try
            {
                if (_scheduler.IsCycled)
                {
                    var readyEvents = _scheduler.Events.Where(e => e.IsReadyEvent).ToArray();
                    // When every ready event is Finished or Disabled, the non-RunOnce ones are
                    // reset for another round. With no ready events at all, All is true, so sync
                    // points are reset on every call.
                    if (readyEvents.All(re => re.Status == SchedulerEventStatus.Finished || re.Status==SchedulerEventStatus.Disabled))
                    {
                        SchedulerWorkFinished();
                        EnumerableHelper.ProcessAll(readyEvents.Where(e => !e.IsRunOnce), re => re.Reset());
                    }

                    // Collects weekly time events due today whose last run was before today, plus
                    // calendar events dated today or earlier. When all of these are Finished or
                    // Disabled, the non-RunOnce time events are reset; calendar events are never
                    // reset here.
                    var timeEvents = _scheduler.Events.Where(e => (e.IsTimeEvent && e.LastExecutingDate.Date < DateTime.Now.Date && 
                                                                   e.DayOfWeek.IsToday()) || (e.IsCalendarEvent && e.CalendarDate.Date<=DateTime.Now.Date)).ToArray();
                    if (timeEvents.All(e => e.Status == SchedulerEventStatus.Finished || e.Status == SchedulerEventStatus.Disabled))
                    {
                        SchedulerWorkFinished();
                        EnumerableHelper.ProcessAll(timeEvents.Where(e => !e.IsRunOnce && !e.IsCalendarEvent), te => te.Reset());
                    }
                }

                var time = DateTime.Now.TimeOfDay;
                // Time of day cut to whole seconds, so an event set for 10:00:00 matches from
                // 10:00:00 on.
                var currentTime = new TimeSpan(time.Hours, time.Minutes, time.Seconds);

                // Only active Waiting events are candidates. Time events need today's weekday, and
                // calendar events need a date of today or earlier. Time events are sorted by time
                // of day, so the earliest one that qualifies wins.
                var events = _scheduler.Events.Where(e => e.IsActive && e.Status == SchedulerEventStatus.Waiting).ToArray();

                //времени
                var timeEventsActive = events.Where(e => (e.IsTimeEvent && e.DayOfWeek.IsToday()) || 
                                       (e.IsCalendarEvent && e.CalendarDate.Date<=DateTime.Now.Date)).OrderBy(e => e.TimeOfDay).ToArray();
                //готовности к работе
                var readyEventsActive = events.Where(e => e.IsReadyEvent).ToArray();
                var readyEvent = readyEventsActive.FirstOrDefault();
                // A time event is taken when its time has come. With TimeEventPriority on, it is
                // also taken when the first ready event's work exceeds the minutes left before it;
                // that work is the sum, over the ready event's analysis tasks, of first-sample
                // AnalysisTime × Cycles. At 10:00 with a 10:30 event, work of 20 + 5×2 = 30 does
                // not exceed 30, so the ready event runs; 35 would return the time event early.
                var ev = timeEventsActive.FirstOrDefault(e =>
                                                                {
                                                                    return e.TimeOfDay <= currentTime ||
                                                                           (_scheduler.Settings.TimeEventPriority && readyEvent != null &&
                                                                            readyEvent.Tasks.OfType<AnalysisTask>().Sum(t=>t.SampleInfos[0].AnalysisTime*t.Cycles) > e.TimeOfDay.TotalMinutes - currentTime.TotalMinutes);
                                                                });


                if (ev != null)
                {
                    return ev;
                }
                // When no time event was chosen, the first ready event is returned, or else a time
                // event whose time has passed at full precision.
                return readyEvent ?? timeEventsActive.FirstOrDefault(te => te.TimeOfDay <= DateTime.Now.TimeOfDay);
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{1e1b78dd-ec5a-4427-989e-874512950885}");
                return null;
            }

        }

        /// <summary>
        /// Selector for ordered mode; it works like GetNextEvent on the list after SortEvents, with
        /// three differences. Cycled ready events restart only when no overdue time event is
        /// waiting. Calendar events count only on their own date. A chosen time event wins only
        /// over a ready event placed later in the list.
        /// </summary>
        private SchedulerEvent GetNextEventEx()
        {
            try
            {
                //если реордеред все сортируем
                var events = SortEvents();

                if (_scheduler.IsCycled)
                {
                    var readyEvents = events.Where(e => e.IsReadyEvent).ToArray();
                    if (readyEvents.All(re => re.Status == SchedulerEventStatus.Finished || re.Status == SchedulerEventStatus.Disabled)
                        && !IsAnyTimeEvent())
                    {
                        SchedulerWorkFinished();
                        EnumerableHelper.ProcessAll(readyEvents.Where(e => !e.IsRunOnce), re => re.Reset());
                    }

                    var timeEvents = _scheduler.Events.Where(e => (e.IsTimeEvent && e.LastExecutingDate.Date < DateTime.Now.Date &&
                                                                   e.DayOfWeek.IsToday()) || (e.IsCalendarEvent && e.CalendarDate.Date <= DateTime.Now.Date)).ToArray();
                    if (timeEvents.All(e => e.Status == SchedulerEventStatus.Finished || e.Status == SchedulerEventStatus.Disabled))
                    {
                        SchedulerWorkFinished();
                        EnumerableHelper.ProcessAll(timeEvents.Where(e => !e.IsRunOnce && !e.IsCalendarEvent), te => te.Reset());
                    }
                }

                var time = DateTime.Now.TimeOfDay;
                var currentTime = new TimeSpan(time.Hours, time.Minutes, time.Seconds);

                // activeEvents is used only to test membership, so candidates keep the order of
                // the list returned by SortEvents.
                var activeEvents = _scheduler.Events.Where(e => e.IsActive && e.Status == SchedulerEventStatus.Waiting).ToArray();

                //времени
                var timeEventsActive = events.Where(e => ((e.IsTimeEvent && e.DayOfWeek.IsToday()) || (e.IsCalendarEvent && e.CalendarDate.Date == DateTime.Now.Date)) && activeEvents.Contains(e)).OrderBy(e => e.TimeOfDay).ToArray();
                //готовности к работе
                var readyEventsActive = events.Where(e => e.IsReadyEvent && activeEvents.Contains(e)).ToArray();
                var readyEvent = readyEventsActive.FirstOrDefault();
                var ev = timeEventsActive.FirstOrDefault(e =>
                                                                 {
                                                                     return e.TimeOfDay <= currentTime ||
                                                                            (_scheduler.Settings.TimeEventPriority && readyEvent !=
                                                                             null && readyEvent.Tasks.OfType<AnalysisTask>().Sum(t=>t.SampleInfos[0].AnalysisTime*t.Cycles) >
                                                                             e.TimeOfDay.TotalMinutes -
                                                                             currentTime.TotalMinutes);
                                                                 });

                if (ev != null)
                {
                    // Index comes from SortEvents. For example, a time event at index 1 beats a
                    // ready event at index 3, but a ready event at index 0 runs first even when
                    // the time event is due.
                    if (readyEvent == null || readyEvent.Index > ev.Index)
                        return ev;
                }
                return readyEvent ?? timeEventsActive.FirstOrDefault(te => te.TimeOfDay <= DateTime.Now.TimeOfDay);
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{884dbd47-4b82-498c-81ae-5482efb31086}");
                return null;
            }

        }

        /// <summary>
        /// True when some active Waiting time event for today, or calendar event dated today, has a
        /// time of day already behind now. GetNextEventEx uses it to hold back the restart of ready
        /// events until such events have run.
        /// </summary>
        private bool IsAnyTimeEvent()
        {
            return _scheduler.Events.ToArray().Any(e => (e.IsTimeEvent && e.IsActive && e.Status == SchedulerEventStatus.Waiting &&
                                    e.DayOfWeek.IsToday() && e.TimeOfDay < DateTime.Now.TimeOfDay) || 
                                    (e.IsCalendarEvent && e.IsActive && e.Status == SchedulerEventStatus.Waiting && e.CalendarDate.Date==
                                    DateTime.Now.Date && e.TimeOfDay < DateTime.Now.TimeOfDay));
        }

        /// <summary>
        /// Puts time and calendar events in time-of-day order, leaves every other event in its
        /// slot, and numbers all events by position. For example, [T 10:00, R, T 08:00] becomes [T
        /// 08:00, R, T 10:00] with indexes 0, 1, 2.
        /// </summary>
        public ICollection<SchedulerEvent> SortEvents()
        {
            var events = _scheduler.Events.ToArray(); 

            // An already sorted list is returned untouched, with its Index values left as they
            // are.
            if (IsEventsSorted(events))
            {
                return _scheduler.Events;
            }

            EventsLogger.Info(this, "Выполняю сортировку событий");

            // The slots are rewritten inside PanelThreadHelper.Invoke from the snapshot taken
            // above, so reads do not see the writes. The ordered array is consumed one entry per
            // time or calendar slot, so the counts always match.
            PanelThreadHelper.Invoke(new Action(() =>
            {
                //другие события считаем постоянно готовыми к выполнению
                var ordered =
                events.Where(e => e.IsTimeEvent || e.IsCalendarEvent).OrderBy(
                    e => e.TimeOfDay).ToArray();

                var index = 0;
                for (var i = 0; i < events.Length; i++)
                {
                    var item = events[i];
                    if (item.IsTimeEvent || item.IsCalendarEvent)
                    {
                        _scheduler.Events[i] = ordered[index++];
                    }
                    _scheduler.Events[i].Index = i;
                }
            })); 

            // Every event's Parent is pointed back at this scheduler after the rewrite.
            foreach (var ev in _scheduler.Events) ev.Parent = _scheduler; //не забываем привязать событие к планировщику

            return _scheduler.Events;
        }

        /// <summary>
        /// The list counts as sorted when it has fewer than two time or calendar events, or when
        /// their times of day never decrease along it. Ready events in between are ignored.
        /// </summary>
        static bool IsEventsSorted(SchedulerEvent[] events)
        {
            var timeEvents = events.Where(e => e.IsTimeEvent || e.IsCalendarEvent).ToArray();
            if (timeEvents.Length<2) return true;
            for (var i = 0; i < timeEvents.Length - 1; i++)
            {
                if (timeEvents[i].TimeOfDay > timeEvents[i + 1].TimeOfDay)
                    return false;
            }
            return true;

        } 
        #endregion
    }
}
