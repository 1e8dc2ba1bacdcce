/*
 * Sequence holds a Run string and an Events collection, and keeps the Sequence back-reference of
 * every Event in that collection pointing at itself. Assigning Events moves the change
 * subscription to the new collection and re-parents its items. Later adds and removes on the
 * collection set or clear back-references item by item, and a Reset re-parents everything from
 * scratch. CopyTo resizes the target's events to match and then copies them index by index.
 * Sequences is a plain observable collection of Sequence.
 */
using Welnovel.Chromatogram.Model.Helpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Welnovel.Analytic31.SequenceReview.SettingsEdit
{
    public class Sequence : NotifyPropertyChanged
    {
        private string _run;
        public string Run
        {
            get { return _run; }
            set { SetProperty(ref _run, value, nameof(Run)); }
        }

        private Events _events;
        public Events Events
        {
            get { return _events; }
            set
            {
                // Unsubscribe first so the old collection's later changes no longer touch events
                // through this sequence.
                if (_events != null)
                {
                    _events.CollectionChanged -= EventsCollectionChanged;
                }
                SetProperty(ref _events, value, nameof(Events));
                if (_events != null)
                {
                    _events.CollectionChanged += EventsCollectionChanged;
                }
                SetOwnedEvents(
                    _events == null ? Enumerable.Empty<Event>() : _events.OfType<Event>());
            }
        }

        /// <summary>
        /// Snapshot of the events currently parented to this sequence, kept so they can be detached
        /// when the individual removed items are not reported.
        /// </summary>
        private List<Event> _ownedEvents = new List<Event>();

        /// <summary>
        /// Clears the back-reference on each previously owned event before taking a fresh list from
        /// the given events and pointing each of them at this sequence.
        /// </summary>
        private void SetOwnedEvents(IEnumerable<Event> events)
        {
            foreach (var evnt in _ownedEvents)
            {
                evnt.Sequence = null;
            }
            _ownedEvents = events.ToList();
            foreach (var evnt in _ownedEvents)
            {
                evnt.Sequence = this;
            }
        }

        public Sequence()
        {
            Events = new Events();
        }

        private void EventsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset supplies no OldItems, so the snapshot is the only record of which events to
            // detach.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                SetOwnedEvents(_events.OfType<Event>());
                return;
            }
            if (e.OldItems != null)
            {
                foreach (var evnt in e.OldItems.OfType<Event>())
                {
                    evnt.Sequence = null;
                }
            }
            if (e.NewItems != null)
            {
                foreach (var evnt in e.NewItems.OfType<Event>())
                {
                    evnt.Sequence = this;
                }
            }
            // Refresh the snapshot so a later Reset or Events replacement detaches exactly the
            // current items.
            _ownedEvents = _events.OfType<Event>().ToList();
        }

        public void CopyTo(Sequence target)
        {
            target.Run = Run;
            // The target is padded with new events or trimmed from the front until the counts
            // match; with 3 source events and 5 target events, target items 0 and 1 are removed
            // before copying.
            while (target.Events.Count < Events.Count)
            {
                target.Events.Add(new Event());
            }
            while (target.Events.Count > Events.Count)
            {
                target.Events.RemoveAt(0);
            }
            for (int i = 0; i < Events.Count; i++)
            {
                Events[i].CopyTo(target.Events[i]);
            }
        }
    }

    public class Sequences : ObservableCollection<Sequence>
    {
        public Sequences()
        { }
    }
}
