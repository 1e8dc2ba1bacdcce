/*
 * Holds the instrument's stage, how long it has been in it, and a heartbeat-based health state.
 * Pulsate resets a missed-tick counter that a one-second timer increments: at 5 missed ticks
 * IsHealthy turns false and at 20 IsAlive does. Each tick and each stage change also raise
 * Duration, which listeners use as a periodic signal.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication
{
    public class Status : NotifyPropertyChanged, IDisposable
    {
        Stage _stage = Stage.Unknown;
        public Stage Stage
        {
            get { return _stage; }
            internal set
            {
                // SetProperty reports no change when the stage is the same, and then the stopwatch
                // keeps running.
                if (!SetProperty(ref _stage, value, StageProp))
                    return;
                _stopwatch.Restart();
                RaisePropertyChanged(DurationProp);
            }
        }
        internal const string StageProp = "Stage";


        readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        public TimeSpan Duration
        {
            get { return _stopwatch.Elapsed; }
        }
        internal const string DurationProp = "Duration";


        bool _isHealthy = true;
        public bool IsHealthy
        {
            get { return _isHealthy; }
            private set { SetProperty(ref _isHealthy, value, IsHealthyProp); }
        }
        internal const string IsHealthyProp = "IsHealthy";


        bool _isAlive = true;
        public bool IsAlive
        {
            get { return _isAlive; }
            private set { SetProperty(ref _isAlive, value, IsAliveProp); }
        }
        internal const string IsAliveProp = "IsAlive";


        int _pulseCount;
        readonly Timer _timer;

        public Status()
        {
            _timer = new Timer(OnTimer, null, 1000, 1000);
        }

        internal void Pulsate()
        {
            Interlocked.Exchange(ref _pulseCount, 0);
        }

        void OnTimer(object state)
        {
            var count = Interlocked.Increment(ref _pulseCount);
            // With no pulse after a reset, ticks give counts 1 to 4 (healthy), the fifth turns
            // IsHealthy false and the twentieth turns IsAlive false.
            IsHealthy = count < 5;
            IsAlive = count < 20;
            RaisePropertyChanged(DurationProp);
        }

        /// <summary>
        /// Stops the timer first, then leaves the status as Unknown, unhealthy and not alive.
        /// </summary>
        void IDisposable.Dispose()
        {
            _timer.Dispose();
            try
            {
                BeginInit();
                Stage = Stage.Unknown;
                IsHealthy = false;
                IsAlive = false;
            }
            finally
            {
                EndInit();
            }
        }
    }
}
