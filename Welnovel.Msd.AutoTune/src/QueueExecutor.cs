/*
 * Runs a queue of tune items against an MSD and repeats scans for live display. QueueState carries
 * the MSD, the tune being built and the noise measured by BeforeRun, which each item reads and
 * changes. The base executor calls the BeforeRun and AfterRun overrides: BeforeRun measures noise
 * and sets the digital state flags, and AfterRun saves through SaveCathodeAndGas. RunAsync and
 * ScanAsync both pass through RunAsyncInternal and differ only in _isScanningStarted, which the
 * IsRunning setter turns into IsScanning. Scan loops passes of one method and publishes each
 * finished pass in ScansBuilded.
 */
namespace Welnovel.Msd.AutoTune
{
    using Welnovel.Msd.AutoTune.Helpers;
    using Welnovel.Msd.AutoTune.Tunes;
    using Welnovel.Msd.Communication;
    using Welnovel.Msd.Communication.Frames;
    using Welnovel.Msd.Communication.Scanning;
    using System.Collections.Generic;
    using System.Linq;
    using System;

    /// <summary>
    /// State shared by every item in one run; items read the MSD and noise from it and write
    /// settings into Tune.
    /// </summary>
    public class QueueState
    {
        public QueueState(Msd msd, Tune tune, bool isInteractive = true)
        {
            Msd = msd;
            Tune = tune;
            IsInteractive = isInteractive;
        }

        /// <summary>
        /// Keeps Msd and Noise and swaps in a new Tune only when one is given. IsInteractive is not
        /// forwarded, so the copy always gets the default true.
        /// </summary>
        internal QueueState(QueueState state, Tune tune = null)
            : this(state.Msd, tune ?? state.Tune)
        {
            Noise = state.Noise;
        }

        public Msd Msd { get; private set; }
        public Tune Tune { get; private set; }
        public bool IsInteractive { get; private set; }
        /// <summary>
        /// Filled by BeforeRun and passed to every SendMethodAndScan call made by the items and by
        /// Scan.
        /// </summary>
        public int Noise { get; set; }
    }

    /// <summary>
    /// Base for queue items: the executor reaches Run only through the explicit interface method,
    /// which keeps IsExecuted up to date.
    /// </summary>
    public abstract class QueueItem : Welnovel.Msd.Communication.Helpers.NotifyPropertyChanged, IQueueItem<QueueState>
    {
        private bool _isRunnable = true;

        public abstract string Name { get; }

        public bool IsRunnable
        {
            get { return _isRunnable; }
            set { SetProperty(ref _isRunnable, value); }
        }

        public bool IsExecuted { get; private set; }

        /// <summary>
        /// IsExecuted is false while Run works and true once it returns. If Run throws, IsExecuted
        /// stays false.
        /// </summary>
        bool IQueueItem<QueueState>.Run(QueueState state, Action checkCancellation)
        {
            IsExecuted = false;
            var result = Run(state, checkCancellation);
            IsExecuted = true;
            return result;
        }

        protected abstract bool Run(QueueState state, Action checkCancellation);

        /// <summary>
        /// Called by QueueExecutor.Scan: step 0 when it starts, 1 when the calibration gas is set,
        /// then once after every pass of scans.
        /// </summary>
        protected internal virtual void OnStepChanged(int step)
        {
        }
    }

    public class QueueExecutor : QueueExecutor<QueueState>
    {
        /// <summary>
        /// Backs the Instance singleton; created on first access.
        /// </summary>
        private static readonly Lazy<QueueExecutor> LazyQueueExecutor = new Lazy<QueueExecutor>();
        private bool _isScanning;
        /// <summary>
        /// Set by RunAsync or ScanAsync before the queue starts, and read by the IsRunning setter.
        /// </summary>
        private bool _isScanningStarted;

        public bool IsScanning
        {
            get { return _isScanning; }
            protected set { SetProperty(ref _isScanning, value); }
        }

        /// <summary>
        /// IsScanning follows IsRunning only for runs started by ScanAsync, and it is always
        /// cleared when running stops.
        /// </summary>
        public override bool IsRunning
        {
            protected set
            {
                base.IsRunning = value;
                if (value)
                {
                    if (_isScanningStarted)
                    {
                        IsScanning = true;
                    }
                }
                else
                {
                    IsScanning = false;
                }
            }
        }

        /// <summary>
        /// If the noise measurement fails, this returns false with Noise unchanged and the digital
        /// flags untouched.
        /// </summary>
        protected override bool BeforeRun(QueueState state, Action checkCancellation)
        {
            Log.Instance.Info("BEGIN TUNE");
            int noise;
            if (!state.Msd.SendMethodAndCalcNoise(out noise))
            {
                return false;
            }
            state.Noise = noise;
            return state.Msd.Connection.SetDigital(
                DigitalState.FilOn
                | DigitalState.MultEn
                | DigitalState.DynOn, 0);
        }

        /// <summary>
        /// The finally block still logs END TUNE when saving throws.
        /// </summary>
        protected override bool AfterRun(QueueState state, Action checkCancellation)
        {
            try
            {
                return state.Msd.SaveCathodeAndGas(false);
            }
            finally
            {
                Log.Instance.Info("END TUNE");
            }
        }

        /// <summary>
        /// Non-runnable items become null rather than being removed, so positions in the array are
        /// kept. A single item runs even when it is not runnable, which is how ScanAsync passes its
        /// one item.
        /// </summary>
        private void RunAsyncInternal(IEnumerable<QueueItem> items, QueueState state)
        {
            var itemsArr = items.ToArray();

            if (itemsArr.Length > 1)
            {
                for (var i = 0; i < itemsArr.Length; i++)
                {
                    var item = itemsArr[i];
                    if (item != null && !item.IsRunnable)
                    {
                        itemsArr[i] = null;
                    }
                }
            }

            RunAsync(
                itemsArr,
                state,
                (s, exceptions) =>
                {
                    // The exceptions collection may be null, so each exception is logged only when
                    // a collection is given.
                    if (exceptions != null)
                    {
                        foreach (var exception in exceptions)
                        {
                            Log.Instance.Error(exception);
                        }
                    }
                });
        }

        public void RunAsync(IEnumerable<QueueItem> items, QueueState state)
        {
            _isScanningStarted = false;
            RunAsyncInternal(items, state);
        }

        public void ScanAsync(QueueItem item, QueueState state)
        {
            _isScanningStarted = true;
            RunAsyncInternal(new[] { item }, state);
        }

        /// <summary>
        /// Starts as an empty array, so ScansBuilded is not null before the first pass.
        /// </summary>
        private IList<ScanBuilded> _scansBuilded = new ScanBuilded[0];

        /// <summary>
        /// The scans of the last pass of Scan.
        /// </summary>
        public IList<ScanBuilded> ScansBuilded
        {
            get { return _scansBuilded; }
        }

        /// <summary>
        /// The method Scan repeats.
        /// </summary>
        public Method Method { get; private set; }

        /// <summary>
        /// Repeats the method with the given calibration gas until cancelled (which ends the run
        /// by an exception) or a pass fails; the item is told of every step.
        /// </summary>
        public bool Scan(QueueItem item, QueueState state, Method method, CalibrationGas calibrationGas, Action checkCancellation)
        {
            Method = method;
            item.OnStepChanged(0);
            state.Msd.SetCalibrationGas(calibrationGas, checkCancellation);
            item.OnStepChanged(1);
            // Steps 0 and 1 are already used, so the first finished pass reports 2, the next 3,
            // and so on. The loop ends only by returning false or by an exception, such as the one
            // checkCancellation throws.
            for (var step = 2; ; step++)
            {
                checkCancellation();
                // Each pass fills a new list and swaps it in only after the pass succeeds, so
                // ScansBuilded shows the last complete pass. Each scan is cloned before it is
                // stored.
                var scans = new List<ScanBuilded>();
                if (!state.Msd.SendMethodAndScan(method, state.Tune, state.Noise, null, scan => scans.Add(scan.Clone())))
                    return false;
                _scansBuilded = scans;
                item.OnStepChanged(step);
            }
        }

        public static QueueExecutor Instance
        {
            get { return LazyQueueExecutor.Value; }
        }
    }
}
