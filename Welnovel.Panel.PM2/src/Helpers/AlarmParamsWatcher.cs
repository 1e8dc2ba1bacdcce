/*
 * Keeps a parameter only while it keeps being reported. Each UpdateParam call restarts a
 * three-second timer for that parameter. If no call arrives before the timer fires, the parameter
 * is removed from its owner and dropped from the dictionary.
 */
using System.Collections.Generic;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Helpers
{
    class AlarmParamsWatcher
    {
        private const int Interval = 3000;

        public void UpdateParam(ParamPropertyWrapper<byte> param)
        {
            lock (_params)
            {
                Timer timer;
                if (!_params.TryGetValue(param, out timer))
                {
                    // The callback runs on a thread-pool thread and changes the dictionary under
                    // the same lock that UpdateParam holds while reading it on another thread.
                    _params[param] = timer =
                        new Timer(state =>
                                      {
                                          lock (_params)
                                          {
                                              param.Owner.RemoveParam(param);
                                              _params.Remove(param);                                      
                                          }
                                      });
                }
                // The timer is due in Interval ms with period 0, so it fires once. A further call
                // before then pushes the deadline back by another three seconds.
                timer.Change(Interval, 0);
            }
        }

        private readonly Dictionary<ParamPropertyWrapper<byte>, Timer> _params
            = new Dictionary<ParamPropertyWrapper<byte>, Timer>();
    }
}
