/*
 * Reports an instrument that stays out of the ready stages for longer than Time minutes while the
 * scheduler is busy. GetIsError runs on each poll and drives a stopwatch. A ready poll stops and
 * zeroes it, and the first not-ready poll starts it. Only an unbroken not-ready span longer than
 * Time raises the error. Subclasses change what counts as ready by overriding IsReady.
 */
using System.Diagnostics;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Diagnostics.Helpers;

namespace Welnovel.Panel.Diagnostics
{
    public class InstrumentNotReadyParam : DiagnosticParam
    {
        private readonly Stopwatch _stopWatch = new Stopwatch();

        public const string TimePropertyName= "Time";
        /// <summary>
        /// Allowed not-ready span in minutes; e.g. with 15, polls that stay not ready report an
        /// error from just after 15 minutes.
        /// </summary>
        private double _time = 15;

        public override string Name
        {
            get { return "Нет выхода на этап «Готовность»"; }
        }

        public override string Id
        {
            get { return "InstrumentNotReadyParam"; }
        }

        public override void Dispose()
        {
        }

        public double Time
        {
            get { return _time; }
            set
            {
                SetProperty( ref _time, value, TimePropertyName );
            }
        }

        public const string StartChannelPropertyName = "StartChannel";
        /// <summary>
        /// Index into the instrument's Stage list; 0 by default.
        /// </summary>
        private int _startChannel;
        public int StartChannel
        {
            get { return _startChannel; }
            set
            {
                SetProperty( ref _startChannel, value, StartChannelPropertyName );
            }
        }

        public override bool GetIsError(IInstrument instrument, IScheduler scheduler)
        {
            // These cases return before the stopwatch is touched, leaving its timing as it was.
            if (GlobalFlagsManager.Instance.AppType != AppType.Panel || instrument == null || scheduler == null)
                return false;

            var isReady = IsReady( instrument, scheduler );
            if (isReady)
            {
                _stopWatch.Stop();
                _stopWatch.Reset();
            }
            else if (!_stopWatch.IsRunning)
            {
                _stopWatch.Reset();
                _stopWatch.Start();
            }

            if (_stopWatch.IsRunning)
            {
                if (_stopWatch.Elapsed.TotalMinutes > Time)
                    return !isReady;
            }
            return false;
        }

        protected virtual string ReadyState
        {
            get { return "ready"; }
        }

        protected virtual bool IsReady( IInstrument instrument, IScheduler scheduler )
        {
            // An idle scheduler counts as ready, so waiting between runs never times out.
            if (!scheduler.IsBusy)
                return true;

            var instrument2 = instrument as IInstrument2;
            if (instrument2 == null)
                return false;

            // The stage at StartChannel must be Analysis, Cooling or Emi to count as ready.
            var stage = ((IMultipleStartInstrument) instrument2).Stage[StartChannel];
            return stage == InstrumentStage.Analysis || stage == InstrumentStage.Cooling || stage == InstrumentStage.Emi;
        }
    }
}
