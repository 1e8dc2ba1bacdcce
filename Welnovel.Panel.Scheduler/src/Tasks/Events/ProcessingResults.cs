/*
 * Observable list of ProcessingResult entries that raises collection-change notifications when
 * items are added or removed.
 */
using System.Collections.ObjectModel;
using Welnovel.Panel.Scheduler.Tasks.Events.Model;

namespace Welnovel.Panel.Scheduler.Tasks.Events
{
    public class ProcessingResults : ObservableCollection<ProcessingResult>
    {
    }
}
