/*
 * Debounces actions per Param. ProcessParam keeps one resetter per Param in a static table. Each
 * call restarts that resetter's two-second one-shot timer, so the action runs once after the calls
 * stop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.SimplePM3
{
    internal class WrongParamResetter
    {
        private readonly Param _param;
        /// <summary>
        /// Null until Process first runs, and set back to null by the callback after the action
        /// runs, so the next call after firing builds a fresh timer.
        /// </summary>
        private Timer _timer;

        public WrongParamResetter(Param param)
        {
            _param = param;
        }

        public void Process(Action<Param> action)
        {
            var timer = _timer;
            if (timer == null)
            {
                // The callback keeps the action from the call that created the timer. Later calls
                // made before it fires only restart the countdown, and their action argument is
                // not used.
                _timer = timer = new Timer(state =>
                                       {
                                           action(_param);
                                           _timer = null;
                                       });
            }
            // A due time of 2000 ms with period 0 makes a one-shot timer. Each call restarts the
            // two seconds, so a burst of calls runs the action once, 2 s after the last call.
            timer.Change(2000, 0);
        }
    }

    internal class WrongParamProcessor
    {
        /// <summary>
        /// Shared across all callers and keyed by Param. Entries are added here but never removed.
        /// </summary>
        private static readonly Dictionary<Param, WrongParamResetter> Params = new Dictionary<Param, WrongParamResetter>();

        public static void ProcessParam(Param param, Action<Param> action)
        {
            WrongParamResetter resetter;
            if (!Params.TryGetValue(param, out resetter))
            {
                resetter = new WrongParamResetter(param);
                Params[param] = resetter;
            }
            resetter.Process(action);
        }
    }
}
