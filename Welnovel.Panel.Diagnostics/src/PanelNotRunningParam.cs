/*
 * Reports an error whenever the process runs as the Analysing app type.
 */
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Diagnostics.Helpers;

namespace Welnovel.Panel.Diagnostics
{
    public class PanelNotRunningParam : DiagnosticParam
    {
        public override string Name
        {
            get { return "Панель управления не запущена"; }
        }

        public override string Id
        {
            get { return "PanelNotRunningParam"; }
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Ignores both arguments, so null values are accepted.
        /// </summary>
        public override bool GetIsError(IInstrument instrument , IScheduler scheduler)
        {
            return GlobalFlagsManager.Instance.AppType == AppType.Analysing;
        }
    }
}
