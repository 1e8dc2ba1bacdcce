/*
 * Reports an error at once, with no delay, whenever the scheduler is not busy in the Panel app.
 */
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Diagnostics.Helpers;

namespace Welnovel.Panel.Diagnostics
{
    public class SchedulerStoppedParam : DiagnosticParam
    {
        public override string Name
        {
            get { return "Планировщик остановлен"; }
        }

        public override string Id
        {
            get { return "SchedulerStoppedParam"; }
        }

        public override void Dispose()
        {
        }

        public override bool GetIsError(IInstrument instrument , IScheduler scheduler)
        {
            // Any other app type counts as an error.
            if (GlobalFlagsManager.Instance.AppType != AppType.Panel)
                return true;

            // A missing scheduler is not treated as stopped.
            if (scheduler == null)
                return false;

            return !scheduler.IsBusy;
        }
    }
}
