/*
 * Measures throughput per second. Start must be called first to create the stopwatch. Each Pass
 * then adds an amount and refreshes SpeedTotal over the whole run and Speed over the latest window
 * of at least the given interval in milliseconds.
 */
using System.Diagnostics;

namespace Welnovel.Analytic31.CommonClasses
{
    public class SpeedMeter
    {
        private Stopwatch _sw;
        private double _sumTotal;
        private double _sum;
        private int _interval;
        private int _nextVal;
        private long _prevTime;

        public void Start(int interval)
        {
            _sw = Stopwatch.StartNew();
            _sum = _sumTotal = 0;
            _interval = _nextVal = interval;
            _prevTime = 0;
        }

        public void Pass(double value)
        {
            lock (_sw)
            {
                _sumTotal += value;
                _sum += value;
            }

            UpdateSpeed(_sw.ElapsedMilliseconds);
        }

        public void UpdateSpeed()
        {
            UpdateSpeed(_sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Example: after Start(1000), amounts totalling 500 by 1200 ms give SpeedTotal 416.7.
        /// Since 1200 &gt; 1000, Speed is also 416.7, the next update waits until past 2000 ms and
        /// the window sum resets.
        /// </summary>
        private void UpdateSpeed(long sec)
        {
            SpeedTotal = 1000 * _sumTotal / sec;

            if (sec > _nextVal)
            {
                Speed = 1000 * _sum / (sec - _prevTime);
                _nextVal += _interval;
                _prevTime = sec;
                _sum = 0;
            }
        }

        public double Speed { get; private set; }

        public double SpeedTotal { get; private set; }
    }
}
