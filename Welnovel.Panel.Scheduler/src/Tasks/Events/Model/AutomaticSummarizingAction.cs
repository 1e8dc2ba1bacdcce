/*
 * Automatic summarizing actions: ignore, skip the analysis, or repeat diagnostics.
 */
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    [TypeConverter(typeof (ResourceEnumConverter))]
    public enum AutomaticSummarizingAction
    {
        Ignore,
        SkipAnalysis,
        RepeatDiagnostics
    }
}
