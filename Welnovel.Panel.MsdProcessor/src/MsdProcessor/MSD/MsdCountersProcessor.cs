/*
 * Keeps the MSD counters in step with the device. Each query reads vacuum counters from the
 * connection and passes them to the flash query. A timer repeats the query and pushes the result
 * into every counter wrapper. When a wrapper raises OnReset, the marked FlashCounters is sent to
 * the device and the counters are read again. The query and the reset both lock on this instance.
 */
using System;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.MsdProcessor.MSD
{
    internal class MsdCountersProcessor : IDisposable
    {
        private readonly Msd.Communication.Msd _msd;
        private readonly MsdCounters _counters;
        private readonly Timer _updateTimer;
        
        private VacuumCounters _vacuumCounters = new VacuumCounters();
        private FlashCounters _flashCounters = new FlashCounters();

        public MsdCountersProcessor(Msd.Communication.Msd msd)
        {
            _msd = msd;
            // Runs before MsdCounters is built, so the wrappers start with the first queried
            // object, or the empty default if the query is skipped, returns null or fails.
            QueryCounters();
            _counters = new MsdCounters(_flashCounters);
            _counters.Items.ProcessAll(c => c.OnReset += OnCounterReset);
            _updateTimer = new Timer(state => UpdateCounters());
            // First tick after 10,000 ms, then every UpdateInterval, which is 3,600,000 ms (one
            // hour).
            _updateTimer.Change(10 * 1000, UpdateInterval);
        }

        private void OnCounterReset(FlashCounters flashCounters)
        {
            // Monitor locks are reentrant, so UpdateCounters → QueryCounters can take the same
            // lock again on this thread without blocking.
            lock (this)
            {
                try
                {
                    _msd.Flash.ResetCounters(flashCounters, _vacuumCounters);
                    UpdateCounters();
                }
                catch (Exception e)
                {
                    this.Error(e, "{6AB15251-F322-47FA-A68F-88C1702DE3EC}");
                }
            }
        }

        private void QueryCounters()
        {
            // During these two stages no query is made, and the previous counter values stay in
            // place.
            if (_msd.Status.Stage == Stage.Initializing || _msd.Status.Stage == Stage.ShuttingDown)
            {
                return;
            }

            lock (this)
            {
                try
                {
                    // A null result keeps the previous object, and an exception is logged, so a
                    // failed query never clears the counters.
                    _vacuumCounters = _msd.Connection.QueryCounters() ?? _vacuumCounters;
                    _flashCounters = _msd.Flash.QueryCounters(_vacuumCounters) ?? _flashCounters;
                }
                catch (Exception e)
                {
                    this.Error(e, "{32705BA4-C4AC-485F-9240-52F1F2474B7A}");
                }
            }
        }

        public void UpdateCounters()
        {
            QueryCounters();
            if (_flashCounters == null) return;
            // Every wrapper gets the same object, which keeps them sharing one FlashCounters after
            // each query.
            foreach (var counter in _counters.Items)
            {
                counter.Update(_flashCounters);
            }
        }

        private static readonly int UpdateInterval = (int) TimeSpan.FromHours(1).TotalMilliseconds;

        public MsdCounters Counters
        {
            get
            {
                return _counters;
            }
        }

        public void Dispose()
        {
            _updateTimer.Dispose();
            // The timer is disposed first, so no new tick starts while the handlers are being
            // detached.
            _counters.Items.ProcessAll(c => c.OnReset -= OnCounterReset);
        }
    }
}
