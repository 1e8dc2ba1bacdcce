/*
 * A named run holding a list of events. Its setter hooks the events collection so that every event
 * added gets its Sequence set to this sequence and every event removed gets it cleared. CopyTo
 * gives another sequence the same run name and event data while keeping that sequence's own
 * objects.
 */
using System.Collections.Specialized;
using System.Linq;
using Welnovel.Panel.Scheduler.Log.Helpers;

namespace Welnovel.Panel.Scheduler.Log
{
	public class Sequence : NotifyPropertyChanged
	{
		private string _run;
		private Events _events;

		public Sequence()
		{
			Events = new Events();
		}

		public string Run
		{
			get { return _run; }
			set { SetProperty(ref _run, value); }
		}


		public Events Events
		{
			get { return _events; }
			set
			{
				if (_events != null)
					_events.CollectionChanged -= EventsCollectionChanged;

				SetProperty(ref _events, value);

				if (_events != null)
					_events.CollectionChanged += EventsCollectionChanged;
			}
		}

		private void EventsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Old items are handled first, so when a replace puts back the same event it still
			// ends up pointing here.
			if (e.OldItems != null)
			{
				foreach (var @event in e.OldItems.OfType<Event>())
				{
					@event.Sequence = null;
				}
			}

			if (e.NewItems != null)
			{
				foreach (var @event in e.NewItems.OfType<Event>())
				{
					@event.Sequence = this;
				}
			}
		}

		/// <summary>
		/// Matches the event counts by adding new events or removing from the front, then copies
		/// each event's data by index, so the target's remaining Event objects keep their identity.
		/// </summary>
		public void CopyTo(Sequence target)
		{
			target.Run = Run;
			while (target.Events.Count < Events.Count)
				target.Events.Add(new Event());

			while (target.Events.Count > Events.Count)
				target.Events.RemoveAt(0);

			for (int i = 0; i < Events.Count; i++)
				Events[i].CopyTo(target.Events[i]);
		}
	}
}
