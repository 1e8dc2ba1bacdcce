/*
 * Bridges peripheral devices to the instrument and the scheduler. Initialize binds the instrument
 * and the device. Until a non-null instrument is bound, StartAnalysis returns false, StopAnalysis
 * does nothing and the start channel count is 0. StartAnalysis starts a channel and waits for the
 * instrument's start event, while Start and Stop only clear or set the flag that cuts that wait
 * short. Optional instrument features are probed through interface casts, each with a fallback
 * value.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.Communication
{
    internal class PeripheralMaster : IPeripheralMaster, IPeripheralMasterParamsSupport
    {
        private readonly IPeripheralStorage _storage;
        private readonly IPeripheralSchedulerControl _scheduler;
        /// <summary>
        /// Backs GetDeviceNumber.
        /// </summary>
        private readonly Func<IPeripheralDevice, int> _deviceNumergetter;
        private IInstrument2 _instrument;
        private bool _stopPending;
        private IPeripheralDevice _device;
        /// <summary>
        /// Seconds StartAnalysis waits for the start event.
        /// </summary>
        private const int StartTimeout = 10;

        public PeripheralMaster(IPeripheralStorage storage, 
            IPeripheralSchedulerControl scheduler, 
            Func<IPeripheralDevice, int> deviceNumergetter)
        {
            _storage = storage;
            _scheduler = scheduler;
            _deviceNumergetter = deviceNumergetter;
        }

        public void Initialize(IInstrument2 instrument, IPeripheralDevice device)
        {
            // A null instrument keeps any earlier binding, including the device.
            if (instrument == null) return;
            _instrument = instrument;
            _device = device;
        }

        public bool StartAnalysis(int startChannel, IPeripheralDevice device)
        {
            if (_instrument == null) return false;
            var sw = new Stopwatch();
            sw.Start();
            var sequenceStarted = false;
            // Either start event counts, but only for the requested channel; events for other
            // channels leave the flag false.
            InstrumentMultiStartEventHandler started =
                (instrument, args) =>
                    {
                        if(args.StartChannel == startChannel)
                            sequenceStarted = true;
                    };
            try
            {
                // Handlers are attached before Start so that an event fired during the call is not
                // missed. The finally block detaches them on every exit so they do not pile up
                // across calls.
                _instrument.SequenceStarted += started;
                _instrument.Started += started;
                _instrument.Start(startChannel);
                // Polls the flag with an interval of 100 and stops early once Stop has been called
                // or more than 10 seconds have passed on the stopwatch. The value returned is
                // WaitHelper's.
                return WaitHelper.Wait(() => sequenceStarted, 
                    100, () => _stopPending || sw.Elapsed.TotalSeconds > StartTimeout);
            }
            finally 
            {
                _instrument.SequenceStarted -= started;
                _instrument.Started -= started;
            }
        }

        public void Start()
        {
            // Clears a stop request so the next StartAnalysis can wait its full time.
            _stopPending = false;
        }

        public void Stop()
        {
            _stopPending = true;
        }

        public void StopAnalysis(int startChannel)
        {
            if (_instrument == null) return;
            _instrument.Stop(startChannel);
        }

        public int GetInletsCount()
        {
            var peri = _instrument as IPeripheralSupport;
            // Falls back to 1 inlet when the instrument lacks IPeripheralSupport or none is bound.
            return peri != null ? peri.InletsCount : 1;
        }

        public bool GetIsGcConnected()
        {
            var msd = _instrument as IMsdSupport;
            // An instrument without IMsdSupport counts as GC-connected.
            return msd == null || msd.IsGCConnected;
        }

        public int GetStartChannelsCount()
        {
            return _instrument != null ? _instrument.StartChannelsCount : 0;
        }

        public int GetStage(int startChannel)
        {
            // Start channels are 1-based here, so channel 1 reads element 0.
            return (int)_instrument.Stage[startChannel - 1];
        }

        public double GetStageTime(int startChannel)
        {
            return _instrument.Time[startChannel - 1].TotalMinutes;
        }

        public double GetAnalysisTime(int startChannel)
        {
            // Prefers the first sample's analysis time from the processing AnalysisTask on this
            // channel in the scheduler's current event. If the scheduler, event or task is
            // missing, it falls back to the instrument's own value.
            var sm = _scheduler as SchedulerManager;
            if (sm == null) return _instrument.GetAnalysisTime(startChannel);
            var ev = sm.Scheduler.CurrentEvent;
            if (ev == null) return _instrument.GetAnalysisTime(startChannel);
            var task = ev.Tasks.OfType<AnalysisTask>().FirstOrDefault(
                t => t.Status == SchedulerTaskStatus.Processing && t.StartChannel == startChannel);
            if (task == null) return _instrument.GetAnalysisTime(startChannel);
            return task.SampleInfos[0].AnalysisTime;
        }

        public IPeripheralStorage Storage
        {
            get { return _storage; }
        }

        public IPeripheralSchedulerControl Scheduler
        {
            get { return _scheduler; }
        }

        public void SetSuperReady(int startChannel, int val)
        {
            // Does nothing when the instrument has no ISuperReadySupport.
            var insrument = _instrument as ISuperReadySupport;
            if (insrument == null) return;
            insrument.SetSuperReady(startChannel, val);
        }

        public int GetDeviceNumber(IPeripheralDevice device)
        {
            return _deviceNumergetter(device);
        }

        public T AddParam<T>(string deviceId, int number, string paramId, Func<string, int, string, ParamInfo, T> factory) 
            where T : Param
        {
            var p = _instrument.AddParam(deviceId, number, paramId, factory);
            // Tags the new parameter with the device bound in Initialize.
            p.Metadata = _device;
            return p;
        }

        public void RemoveParam(Param param)
        {
            _instrument.RemoveParam(param);
        }
    }
}
