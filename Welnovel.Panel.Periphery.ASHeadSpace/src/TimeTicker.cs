using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    /// <summary>
    /// The run time shown on the sequence while the sampler works, in seconds. Each frame from the
    /// chromatograph (Next) moves it on by a second, but never past the next control time (a vial's
    /// start, end of incubation, end of analysis); an event the sampler reports (PastEventTime)
    /// sets it to that event's planned time.
    /// </summary>
    public class TimeTicker
    {
        private static readonly TimeTicker _instance = new TimeTicker();
        private readonly object _lock = new object();
        private List<double> _controlTimes = new List<double>();
        private double _time = -1;
        private bool _isStarted;

        public static TimeTicker Instance => _instance;

        public event Action<double> TimeChanged;

        public void Start(IEnumerable<double> controlTimes)
        {
            lock (_lock)
            {
                _controlTimes = controlTimes.OrderBy(a => a).ToList();
                _isStarted = true;
                _time = 0;
            }
            CallTimeChanged(0);
        }

        public void Stop()
        {
            lock (_lock)
            {
                _isStarted = false;
                _controlTimes.Clear();
                _time = -1;
            }
        }

        public void Next()
        {
            double time;
            lock (_lock)
            {
                if (!_isStarted)
                    return;
                var next = _controlTimes.Where(a => a > _time).DefaultIfEmpty(double.MaxValue).First();
                _time = Math.Min(_time + 1, next);
                time = _time;
            }
            CallTimeChanged(time);
        }

        public void PastEventTime(double time)
        {
            lock (_lock)
            {
                if (!_isStarted)
                    return;
                _time = time;
            }
            CallTimeChanged(time);
        }

        private void CallTimeChanged(double time)
        {
            TimeChanged?.Invoke(time);
        }
    }
}
