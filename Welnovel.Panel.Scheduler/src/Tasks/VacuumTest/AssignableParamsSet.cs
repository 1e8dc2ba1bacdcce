/*
 * Observable list of VacuumTestParam entries that raises collection-change notifications when
 * items change.
 */
using System.Collections.ObjectModel;

namespace Welnovel.Panel.Scheduler.Tasks.VacuumTest
{
    public class AssignableParamsSet : ObservableCollection<VacuumTestParam>
    {

    }
}
