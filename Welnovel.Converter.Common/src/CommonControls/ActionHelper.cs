/*
 * Runs the most recently given action once, on a thread-pool thread, after the interval passes
 * with no newer call, and logs any exception the action throws.
 */
using System;
using System.Threading;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Common.CommonControls
{
    internal class ActionHelper
    {
        private readonly int _interval;
        private readonly Timer _timer;
        private Action _action;

        public ActionHelper(int interval)
        {
            _interval = interval;
            _timer = new Timer(TimerCallback);
        }

        private void TimerCallback(object state)
        {
            try
            {
                _action();
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{66D34E4E-8AC7-45AF-9CB2-E5733463FC37}");
            }
        }

        public void Do(Action action)
        {
            _action = action;
            // The due time is the interval and the period is 0, so the timer fires once; calling
            // Do again before it fires pushes the run back and replaces the action.
            _timer.Change(_interval, 0);
        }
    }
}
