/*
 * Raises its error when the scheduler is busy but the instrument's stage on StartChannel has
 * stayed other than Emi for longer than Time minutes. It reuses the base class's stopwatch timing
 * and its Panel-only and null-input checks, and only narrows which stage counts as ready.
 */
using System.Diagnostics;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Diagnostics.Helpers;

namespace Welnovel.Panel.Diagnostics
{
    public class AnalysisNotRunningParam : InstrumentNotReadyParam
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public override string Name
        {
            get { return "Анализ не выполняется при запущенном планировщике"; }
        }

        public override string Id
        {
            get { return "AnalysisNotRunningParam"; }
        }

        public override void Dispose()
        {
        }

        protected override string ReadyState
        {
            get { return "analysisRunning"; }
        }

        /// <summary>
        /// An idle scheduler counts as ready, and an instrument without IInstrument2 never does;
        /// while busy, Emi is the only ready stage.
        /// </summary>
        protected override bool IsReady( IInstrument instrument, IScheduler scheduler )
        {
            if (!scheduler.IsBusy)
                return true;

            var instrument2 = instrument as IInstrument2;
            if (instrument2 == null)
                return false;
            return ((IMultipleStartInstrument) instrument2).Stage[StartChannel] == InstrumentStage.Emi;
        }
    }
}
