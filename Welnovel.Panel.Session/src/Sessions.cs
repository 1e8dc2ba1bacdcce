/*
 * Forwards property changes of every contained session through one SessionChanged event, with the
 * session as sender, on top of the base container's 1-based renumbering. Sessions are subscribed
 * when added and unsubscribed when removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Welnovel.Panel.Session.Helpers;

namespace Welnovel.Panel.Session
{
    [Serializable]
    public class Sessions : IndexItemsContainer<Session>
    {
        public Sessions()
        {
            // The base constructor attached renumbering first, so on an add the new session's
            // Index is set before this handler subscribes to it, and that first Index change is
            // not forwarded.
            Items.CollectionChanged += CollectionChanged;
            SubscribeItems(Items);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Items.CollectionChanged += CollectionChanged;
            // After deserialization the collection already holds sessions, which need handlers
            // attached here.
            SubscribeItems(Items);
        }

        private void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {               
                SubscribeItems(e.NewItems.OfType<Session>());
            }
            if (e.OldItems != null)
            {
                UnSubscribeItems(e.OldItems.OfType<Session>());
            }
        }

        private void SubscribeItems(IEnumerable<Session> sessions)
        {
            foreach (var session in sessions)
                session.PropertyChanged+= SessionPropertyChanged;
        }

        private void UnSubscribeItems(IEnumerable<Session> sessions)
        {
            foreach (var session in sessions)
                session.PropertyChanged -= SessionPropertyChanged;
        }

        private void SessionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseProjectInfoChanged(sender as Session, e);
        }

        public event PropertyChangedEventHandler SessionChanged;

        protected virtual void RaiseProjectInfoChanged(Session session, PropertyChangedEventArgs e)
        {
            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            var handler = SessionChanged;
            if (handler != null) handler(session, e);
        }

    }
}
