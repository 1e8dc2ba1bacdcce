/*
 * Exposes a virtual run-control device as six instrument params under device "H", number 1: stage,
 * elapsed stage time, analysis time, and start, stop and run-method triggers. Writes to the
 * trigger params call StartSet, StopSet or RunMethodSet, which set the stage and call the subclass
 * hooks. The analysis time param is wired to the subclass TimeGet and TimeSet. A one-second timer
 * recomputes minutes since the last stage change, ends Work once that passes the analysis time,
 * and otherwise follows the subclass stage. Each Measured, Assigned or Controlled change on a
 * param is raised through OnCommand as a VirtualCommand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.CommonPM3;
using Param = Welnovel.Panel.Common.Param;
using Welnovel.Panel.CommonPM3.Helpers;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    public abstract class VirtualStartChannel : NotifyPropertyChanged, IDisposable
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Stopwatch ticks at construction or at the last real stage change; elapsed stage time is
        /// counted from here.
        /// </summary>
        private long _startTicks;
        private readonly IInstrument _instrument;
        private readonly ParamWriter _paramWriter = new ParamWriter();
        private const int TimeUpdateInterval = 1000;
        private const string ChannelDeviceId = "H";
        private const int DeviceNumber = 1;
        private const string StageParamId = "Stage";
        private const string StageTimeParamId = "CST";
        private const string AnalysisTimeParamId = "AnalysisTime";
        private const string StartParamId = "Start";
        private const string StopParamId = "Stop";
        private const string RunMethodParamId = "RunMethod";
        private readonly VirtualParam<InstrumentStage> _stage;
        private readonly VirtualParam<double> _time;
        private readonly VirtualParam<double> _analysisTime;
        private readonly VirtualParam<int> _start;
        private readonly VirtualParam<int> _stop;
        private readonly VirtualParam<int> _runMethod;
        private readonly Timer _timer;
        /// <summary>
        /// Serialises UpdateTime with StartSet and StopSet, so a time reset and stage change cannot
        /// interleave with a timer tick.
        /// </summary>
        private readonly object _sync = new object();

        protected abstract bool TimeSet(double time);
        protected abstract double TimeGet();
        protected abstract InstrumentStage GetStage();
        protected abstract void Start();
        protected abstract void Stop();
        protected abstract void RunMethod();

        protected VirtualStartChannel(IInstrument instrument)
        {
            // The stopwatch must run before _startTicks is read, so the first elapsed time counts
            // from construction.
            _stopwatch.Start();
            _startTicks = _stopwatch.Elapsed.Ticks;
            _instrument = instrument;

            _stage = instrument.AddParam(ChannelDeviceId, DeviceNumber, StageParamId, (deviceId, number, paramId, info) => new VirtualParam<InstrumentStage>(deviceId, number, paramId, info, instrument));

            _time = instrument.AddParam(ChannelDeviceId, DeviceNumber, StageTimeParamId, (deviceId, number, paramId, info) => new VirtualParam<double>(deviceId, number, paramId, info, instrument));

            // Assigned starts at 1.0, which UpdateTime compares against elapsed minutes; TimeGet
            // and TimeSet are attached as its getter and setter.
            _analysisTime = instrument.AddParam(ChannelDeviceId, DeviceNumber, AnalysisTimeParamId,
                                                (deviceId, number, paramId, info) => new VirtualParam<double>(deviceId, number, paramId, info, instrument)
                                                                                         {
                                                                                             Assigned = 1.0,
                                                                                             AssignedGetter = TimeGet,
                                                                                             AssignedSetter = TimeSet
                                                                                         });

            // Start, Stop and RunMethod act only as triggers; their setters do the work and return
            // false.
            _start = instrument.AddParam(ChannelDeviceId, DeviceNumber, StartParamId,
                                         (deviceId, number, paramId, info) => new VirtualParam<int>(deviceId, number, paramId, info, instrument)
                                                                              {
                                                                                  AssignedSetter = StartSet
                                                                              });

            _stop = instrument.AddParam(ChannelDeviceId, DeviceNumber, StopParamId,
                                        (deviceId, number, paramId, info) => new VirtualParam<int>(deviceId, number, paramId, info, instrument)
                                                                             {
                                                                                 AssignedSetter = StopSet
                                                                             });

            _runMethod = instrument.AddParam(ChannelDeviceId, DeviceNumber, RunMethodParamId,
                                             (deviceId, number, paramId, info) => new VirtualParam<int>(deviceId, number, paramId, info, instrument)
                                                                                  {
                                                                                      AssignedSetter = RunMethodSet
                                                                                  });

            // The filter skips any param that AddParam left null.
            foreach (var param in Params.Where(p => p != null))
            {
                param.PropertyChanged += ParamChanged;
            }

            // Created without a due time, so UpdateTime cannot run before every param above
            // exists; Change then fires it at once and every 1000 ms.
            _timer = new Timer(UpdateTime);
            _timer.Change(0, TimeUpdateInterval);
        }

        public Param AnalysisTimeParam
        {
            get { return _analysisTime; }
        }

        public Param StartParam
        {
            get { return _start; }
        }

        public Param StopParam
        {
            get { return _stop; }
        }

        /// <summary>
        /// Maps the changed property name to a ParamType and raises the resulting command; other
        /// property names are ignored.
        /// </summary>
        private void ParamChanged(object sender, PropertyChangedEventArgs e)
        {
            var param = sender as Param;
            if (param == null) return;

            // Detached while the command is raised, so a handler writing back to the same param
            // does not re-enter here; finally reattaches it even if a handler throws.
            param.PropertyChanged -= ParamChanged;

            try
            {
                switch (e.PropertyName)
                {
                    case "Measured":
                        RaiseOnCommand(_paramWriter.ToCommand(param, ParamType.Measured, () => new VirtualCommand()));
                        break;
                    case "Assigned":
                        RaiseOnCommand(_paramWriter.ToCommand(param, ParamType.Assigned, () => new VirtualCommand()));
                        break;
                    case "Controlled":
                        RaiseOnCommand(_paramWriter.ToCommand(param, ParamType.Controlled, () => new VirtualCommand()));
                        break;
                }
            }
            finally
            {
                param.PropertyChanged += ParamChanged;
            }
        }

        /// <summary>
        /// Runs on a timer thread. Example: with analysis time 1.0 and stage Work, 90 s after the
        /// stage change the time reads 1.5, so the stage moves to Stop and the time drops to 0.
        /// </summary>
        protected virtual void UpdateTime(object state)
        {
            lock (_sync)
            {
                // Returns early if AddParam produced no time param.
                if (_time == null) return;

                // Ticks to minutes: 45 s is 450,000,000 ticks / 600,000,000 per minute = 0.75.
                _time.MeasuredValue = (_stopwatch.Elapsed.Ticks - _startTicks) / (double)TimeSpan.TicksPerMinute;

                if (Stage == InstrumentStage.Work && _time.MeasuredValue > _analysisTime.AssignedValue)
                {
                    Stage = InstrumentStage.Stop;
                    _time.MeasuredValue = 0;
                }

                // A local Work stage ends only through the time limit or StopSet. While the
                // subclass reports Work, Stage is left as it is.
                if (Stage != InstrumentStage.Work && GetStage() != InstrumentStage.Work)
                {
                    Stage = GetStage();
                }
            }
        }

        /// <summary>
        /// Zeroes the time and sets Stop under the lock before calling the subclass hook; it
        /// returns false in every case.
        /// </summary>
        protected virtual bool StopSet(int obj)
        {
            lock (_sync)
            {
                _time.MeasuredValue = 0;
                Stage = InstrumentStage.Stop;
                Stop();
                return false;
            }
        }

        /// <summary>
        /// Entering Work resets _startTicks through the Stage setter. If the stage is already Work,
        /// the ticks stay, and the next tick recomputes the time from the older origin.
        /// </summary>
        protected virtual bool StartSet(int obj)
        {
            lock (_sync)
            {
                _time.MeasuredValue = 0;
                Stage = InstrumentStage.Work;
                Start();
                return false;
            }
        }

        /// <summary>
        /// Unlike StartSet and StopSet, this runs without the lock. After the hook, it raises a
        /// Measured command for the RunMethod param itself.
        /// </summary>
        protected virtual bool RunMethodSet(int val)
        {
            RunMethod();
            RaiseOnCommand(_paramWriter.ToCommand(_runMethod, ParamType.Measured, () => new VirtualCommand()));
            return false;
        }

        /// <summary>
        /// Yields the six fields in a fixed order; entries may be null.
        /// </summary>
        public IEnumerable<Param> Params
        {
            get
            {
                yield return _analysisTime;
                yield return _stage;
                yield return _time;
                yield return _start;
                yield return _stop;
                yield return _runMethod;
            }
        }

        public event Action<Command> OnCommand;

        protected virtual void RaiseOnCommand(Command cmd)
        {
            // The local copy keeps a concurrent unsubscribe from nulling the handler between the
            // check and the call.
            var handler = OnCommand;
            if (handler != null) handler.Invoke(cmd);
        }

        /// <summary>
        /// Disposes the timer first, so no tick runs during teardown. It then detaches and removes
        /// each param on a work item queued through PanelThreadHelper.
        /// </summary>
        public virtual void Dispose()
        {
            if (_timer != null)
            {
                _timer.Dispose();
            }
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                // ToList snapshots the params before any are removed.
                foreach (var param in Params.ToList())
                {
                    param.PropertyChanged -= ParamChanged;
                    _instrument.RemoveParam(param);
                }
            });
        }

        /// <summary>
        /// Backed by the stage param's measured value. A real change also moves _startTicks, so the
        /// stage time restarts from each change.
        /// </summary>
        protected InstrumentStage Stage
        {
            get { return _stage.MeasuredValue; }
            set
            {
                // Setting the same stage leaves _startTicks untouched.
                if (_stage.MeasuredValue == value) return;

                _stage.MeasuredValue = value;
                _startTicks = _stopwatch.Elapsed.Ticks;
            }
        }

    }
}
