/*
 * Works out the instrument stage and the time spent in it, and publishes both as properties and
 * events. A one-second timer started in the constructor calls UpdateTime on a thread-pool thread.
 * UpdateTime refreshes Time and CST from a stopwatch, raises TimeChanged and then calls
 * UpdateStage. UpdateStage picks the stage from the mass-detector processor, the mapped Status and
 * device readiness. A change of Stage raises StageChanged and moves the stopwatch baseline so Time
 * restarts from zero, while RunMethod holds the stage at Preparation for two seconds through a
 * second, one-shot timer. The flag, the baseline and the properties are written from both timer
 * callbacks and callers' threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.MelsaNia.Helpers;
using Timer = System.Threading.Timer;

namespace Welnovel.Panel.MelsaNia.Model
{
    class StartChannel : NotifyPropertyChanged, INamedDevice
    {
        private readonly Instrument _instrument;
        private readonly SystemStatusPacket _statusPacket;
        /// <summary>
        /// Read on every AnalysisTime get; the value itself lives with the caller that supplied it.
        /// </summary>
        private readonly Func<double> _analysisTimeGetter;

        private readonly PropertyMapper _mapper = new PropertyMapper();

        /// <summary>
        /// Tick period of _timer in milliseconds. Stage is only re-derived on a tick or in
        /// RunMethod, so a new Status can take up to about this long to show in Stage.
        /// </summary>
        private const int TimeUpdateInterval = 1000;
        private readonly Timer _timer;
        private readonly System.Diagnostics.Stopwatch _stopwatch;
        /// <summary>
        /// Stopwatch reading at the last stage change; Time is measured from it.
        /// </summary>
        private TimeSpan _startSpan;
        private readonly Timer _runMethodTimer;
        /// <summary>
        /// Set by RunMethod and cleared by _runMethodTimer; while it is set, UpdateStage returns
        /// Preparation without looking at anything else.
        /// </summary>
        private bool _isMethodRunning;

        #region Constructor
        public StartChannel(Instrument instrument, SystemStatusPacket statusPacket, Func<double> analysisTimeGetter)
        {
            _instrument = instrument;
            _statusPacket = statusPacket;
            _analysisTimeGetter = analysisTimeGetter;
            _stopwatch = new System.Diagnostics.Stopwatch();
            FlatParams = new FlatParams(this, instrument, null);

            _statusPacket.Updated += PacketUpdated;
            // Links Status to the packet's byte field; the (byte) cast keeps the low eight bits in
            // an unchecked context, so 258 would be written as 2.
            _mapper[_statusPacket].AddMap(() => Status, i => Status = i, () => _statusPacket.Status, i => _statusPacket.Status = (byte) i);

            _timer = new Timer(UpdateTime);
            // A due time of 0 makes the first tick run at once, then every TimeUpdateInterval ms
            // until Dispose.
            _timer.Change(0, TimeUpdateInterval);
            _stopwatch.Start();

            // Created with no due time, so it stays idle until RunMethod arms it.
            _runMethodTimer = new Timer(RunMethodReset);
        }

        private void RunMethodReset(object state)
        {
            _isMethodRunning = false;
        }

        private void UpdateTime(object state)
        {
            // For example, with the stopwatch at 125 s and the last stage change at 65 s, Time is
            // 60 s and CST becomes 1.0.
            Time = _stopwatch.Elapsed - _startSpan;
            CST = Time.TotalMinutes;
            RaiseTimeChanged(this);
            // Runs after Time and CST are set. On a tick where the stage changes, the Stage setter
            // resets Time to zero, but CST keeps the old stage's minutes until the next tick.
            UpdateStage();
        }

        private void PacketUpdated(object sender, EventArgs e)
        {
            // The only subscribed packet is the status packet, so this runs the Status map in the
            // ToOwner direction.
            _mapper[sender].ToOwner();
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            _timer.Dispose();
            _statusPacket.Updated -= PacketUpdated;
        }

        #endregion

        #region INamed implementation

        public string Id
        {
            get { return "H"; }
        }

        public int Number
        {
            get { return 1; }
        }

        #endregion        

        #region IDevice implementation

        public IEnumerable<IPacket> Packets
        {
            // Returns null; the status packet this channel reads is passed in by the constructor's
            // caller and is not exposed here.
            get { return null; }
        }

        public FlatParams FlatParams { get; private set; }

        public IEnumerable<IDevicePart> DeviceParts
        {
            get
            {
                // UpdateStage's readiness check treats null DeviceParts as having no parts to wait
                // for.
                return null;
            }
        }

        public bool IsReady { get { return true; } }

        #endregion

        #region IConfigDevice implementation

        public IEnumerable<IPacket> TransferConfig()
        {
            return null;
        }

        #endregion

        #region IModeDevice implementation

        public IEnumerable<IPacket> TransferMode()
        {
            return null;
        }

        #endregion

        #region Params
        public const string StagePropertyName = "Stage";
        private InstrumentStage _stage;

        [MeasuredParameter]
        public InstrumentStage Stage
        {
            get
            {
                return _stage;
            }

            set
            {
                // Captured before SetProperty overwrites the field, so StageChanged can report
                // both the old and the new stage.
                var prev = _stage;
                if (SetProperty(ref _stage, value, StagePropertyName))
                {
                    RaiseStageChanged(this, new StageChangedEventArgs(1, prev, value));
                    // Moving the baseline to now makes the next tick compute Time from zero; Time
                    // is also zeroed straight away below.
                    _startSpan = _stopwatch.Elapsed;
                    Time = new TimeSpan();
                }
            }
        }

        public const string CstPropertyName = "CST";
        private double _cst;

        [MeasuredParameter]
        public double CST
        {
            get
            {
                return _cst;
            }

            set
            {
                SetProperty(ref _cst, value, CstPropertyName);
            }
        }

        public event Action<StartChannel, StageChangedEventArgs> StageChanged;

        protected virtual void RaiseStageChanged(StartChannel obj, StageChangedEventArgs args)
        {
            // Copying to a local keeps an unsubscribe between the null check and the call from
            // nulling the delegate being invoked.
            var handler = StageChanged;
            if (handler != null) handler(obj, args);
        }

        public event Action<StartChannel> TimeChanged;

        protected virtual void RaiseTimeChanged(StartChannel obj)
        {
            var handler = TimeChanged;
            if (handler != null) handler(obj);
        }

        public const string TimePropertyName = "Time";
        private TimeSpan _time;

        public TimeSpan Time
        {
            get
            {
                return _time;
            }
            set
            {
                SetProperty(ref _time, value, TimePropertyName);
            }
        }

        public const string FrontDetectorStatusPropertyName = "FrontDetectorStatus";
        private int _frontDetectorStatus;

        [MeasuredParameter]
        public int FrontDetectorStatus
        {
            get
            {
                return _frontDetectorStatus;
            }

            set
            {
                SetProperty(ref _frontDetectorStatus, value, FrontDetectorStatusPropertyName);
            }
        }

        public const string BackDetectorStatusPropertyName = "BackDetectorStatus";
        private int _backDetectorStatus;

        [MeasuredParameter]
        public int BackDetectorStatus
        {
            get
            {
                return _backDetectorStatus;
            }

            set
            {
                SetProperty(ref _backDetectorStatus, value, BackDetectorStatusPropertyName);
            }
        }

        public string StatusPropertyName = "Status";
        private int _status;

        [MeasuredParameter]
        public int Status
        {
            get
            {
                return _status;
            }

            set
            {
                // Passes both the Stage and the Status names to SetProperty, not only Status.
                base.SetProperty(ref _status, value, StagePropertyName, StatusPropertyName);
            }
        }

        /// <summary>
        /// Runs once a second from the timer thread. Priority order: a just-started method forces
        /// Preparation; with a mass detector, its stage wins when the GC is not connected, and any
        /// stage other than Ready or Analysis maps to Stop or Preparation; otherwise the GC status
        /// packet decides.
        /// </summary>
        private void UpdateStage()
        {
            if (_isMethodRunning)
            {
                Stage = InstrumentStage.Preparation;
                return;
            }

            if (_instrument.IsMsdPresent)
            {
                if (!_instrument.IsGCConnected)
                {
                    Stage = _instrument.MsdProcessor.InstrumentStage;
                    return;
                }

                // A mass-detector stage of Ready or Analysis skips this block, and the GC status
                // below decides.
                if (_instrument.MsdProcessor.InstrumentStage != InstrumentStage.Ready &&
                    _instrument.MsdProcessor.InstrumentStage != InstrumentStage.Analysis)
                {
                    switch (_instrument.MsdProcessor.InstrumentStage)
                    {
                        case InstrumentStage.Stop:
                            Stage = InstrumentStage.Stop; break;
                        case InstrumentStage.PostRun:
                        case InstrumentStage.Preparation:
                        case InstrumentStage.NotReady:
                        case InstrumentStage.Ready:
                        case InstrumentStage.GasSaver:
                        case InstrumentStage.Alarm:
                        case InstrumentStage.ColumnTemperatureMaintenance:
                        case InstrumentStage.Initialization:
                        case InstrumentStage.PreparationAfterColumnTempMaintenace:
                        case InstrumentStage.SamplerInitialization:
                        case InstrumentStage.RunEndingAmmoniaStop:
                        case InstrumentStage.ReadyWithCapilaryFlow:
                            Stage = InstrumentStage.Preparation; break;
                        default:
                            // Any mass-detector stage not listed above makes this timer callback
                            // throw ArgumentOutOfRangeException.
                            throw new ArgumentOutOfRangeException();
                    }                    
                    return;
                }
            }

            // Status values not handled by any case leave Stage as it was.
            switch ((InstrumentStatus) Status)
            {
                case InstrumentStatus.Stop:
                case InstrumentStatus.NotReady:
                case InstrumentStatus.Ready:
                    // ToArray takes a snapshot of the non-null devices. Each device must be ready
                    // and so must every part, so a ready oven whose heater is not ready yields
                    // Preparation.
                    Stage = _instrument.Devices.Where(d => d != null).ToArray().All(d => d.IsReady && (d.DeviceParts == null || d.DeviceParts.All(p => p.IsReady))) 
                        ? InstrumentStage.Ready : InstrumentStage.Preparation;
                    break;
                case InstrumentStatus.Running:
                    Stage = InstrumentStage.Analysis;
                    break;
                case InstrumentStatus.PostRun:
                    Stage = InstrumentStage.PostRun;
                    break;
                case InstrumentStatus.Alarm:
                    Stage = InstrumentStage.Alarm;
                    break;
                case InstrumentStatus.GasSaver:
                    Stage = InstrumentStage.GasSaver;
                    break;
            }
        }
        #endregion

        #region Assigned

        [AssignedParameter]
        public double AnalysisTime
        {
            get
            {
                // Not stored here: each read calls the getter passed to the constructor.
                return _analysisTimeGetter.Invoke();
            }
            set
            {
                // The assigned value is ignored; setting only raises PropertyChanged so that
                // bindings re-read the getter.
                RaisePropertyChanged(AnalysisTimePropertyName);
            }
        }
        public const string AnalysisTimePropertyName = "AnalysisTime";

        public void RunMethod()
        {
            // Calling RunMethod again within the two seconds re-arms the timer, so the Preparation
            // hold restarts from the latest call.
            _isMethodRunning = true;
            Stage = InstrumentStage.Preparation;
            // Due time 2000 ms with period 0 fires the callback once, which clears the flag.
            _runMethodTimer.Change(2000, 0);
        }

        #endregion


       
    }
}
