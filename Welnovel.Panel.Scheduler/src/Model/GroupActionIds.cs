/*
 * Observable list of a task's group action ids; Owner names that task.
 */
using System.Collections.ObjectModel;

namespace Welnovel.Panel.Scheduler.Model
{
	public class GroupActionIds: ObservableCollection<string>
	{
		public SchedulerTask Owner { get; internal set; }
	}
}
