/*
 * Observable list of Event, used for a sequence's events and for the plan's flat event list.
 */
using System.Collections.ObjectModel;

namespace Welnovel.Panel.Scheduler.Log
{
	public class Events : ObservableCollection<Event>
	{
	}
}
