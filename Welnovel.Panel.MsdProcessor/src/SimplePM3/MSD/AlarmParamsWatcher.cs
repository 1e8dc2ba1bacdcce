/*
 * Expires alarm parameters that stop being updated. Each parameter gets one timer, restarted on
 * every update, and once three seconds pass with no update it removes the parameter from its owner
 * and from the watched set.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Welnovel.Panel.MsdProcessor.MSD;

namespace Welnovel.Panel.SimplePM3.MSD
{
    internal class AlarmParamsWatcher
    {
        private const int Interval = 3 * 1000;

        private readonly ConcurrentDictionary<ParamPropertyWrapper, Timer> _params =
            new ConcurrentDictionary<ParamPropertyWrapper, Timer>();

        public void UpdateParam(ParamPropertyWrapper param)
        {
            Timer timer;
            if (!_params.TryGetValue(param, out timer))
                _params[param] = timer = new Timer(state =>
                {
                    param.Owner.RemoveParam(param);

                    Timer t;
                    _params.TryRemove(param, out t);
                    if (t != null)
                        t.Dispose();
                });
            // A period of 0 makes the timer fire once, so each call pushes expiry three seconds
            // past the latest update.
            timer.Change(Interval, 0);
        }

        public ParamPropertyWrapper[] Params
        {
            // Returns a copy, so callers can iterate while timers remove entries.
            get { return _params.Keys.ToArray(); }
        }
    }
}
