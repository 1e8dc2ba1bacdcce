/*
 * Publish/subscribe keyed by message type and optional topic. Subscribers are held through weak
 * references, so subscribing alone does not keep them alive. Publish delivers to a snapshot taken
 * under a lock, so handlers run outside it and may subscribe or unsubscribe meanwhile. The type is
 * matched on the exact generic argument used in the call, and the topic by Equals.
 */
namespace Welnovel.Msd.Tuner.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public interface ISubscriber<in TMessage>
    {
        void HandleMessage(TMessage message, object topic);
    }

    class Subscribers<TMessage>
    {
        /// <summary>
        /// Copies only live subscribers; collected ones are skipped and purged on the next Add or
        /// Remove.
        /// </summary>
        public ISubscriber<TMessage>[] GetSnapshot()
        {
            lock (_list)
                return _list.Select(reference => new
                {
                    reference,
                    subscriber = reference.Target as ISubscriber<TMessage>
                }).Where(e => e.subscriber != null).Select(e => e.subscriber).ToArray();
        }

        public void Add(ISubscriber<TMessage> subscriber)
        {
            lock (_list)
            {
                // Removing first lists each subscriber once, moved to the end. The lock is
                // re-entrant, so Remove's nested lock doesn't block.
                Remove(subscriber);
                _list.Add(new WeakReference(subscriber));
            }
        }

        public int Remove(ISubscriber<TMessage> subscriber)
        {
            lock (_list)
                return _list.RemoveAll(reference =>
                {
                    var other = reference.Target as ISubscriber<TMessage>;
                    // Dead references are removed too, so the count can include them. The object
                    // casts force a reference comparison.
                    return other == null || (object)other == (object)subscriber;
                });
        }

        private readonly List<WeakReference> _list = new List<WeakReference>();
    }

    public static class MessageAggregator
    {
        private static readonly Dictionary<Tuple<Type, object>, object> Dictionary = new Dictionary<Tuple<Type, object>, object>();

        private static Subscribers<TMessage> GetSubscribers<TMessage>(bool create, object topic)
        {
            var key = Tuple.Create(typeof(TMessage), topic);
            lock (Dictionary)
            {
                object subscribers;
                if (Dictionary.TryGetValue(key, out subscribers))
                    return (Subscribers<TMessage>)subscribers;
                var subscribers1 = new Subscribers<TMessage>();
                // Without create, a missing pair gets a fresh empty instance that is not stored,
                // so Unsubscribe and Publish add no entries.
                if (create)
                    Dictionary.Add(key, subscribers1);
                return subscribers1;
            }
        }

        public static void Subscribe<TMessage>(ISubscriber<TMessage> subscriber, object topic = null)
        {
            GetSubscribers<TMessage>(true, topic).Add(subscriber);
        }

        public static int Unsubscribe<TMessage>(ISubscriber<TMessage> subscriber, object topic = null)
        {
            return GetSubscribers<TMessage>(false, topic).Remove(subscriber);
        }

        public static int Publish<TMessage>(TMessage message, object topic = null)
        {
            var subscribers = GetSubscribers<TMessage>(false, topic).GetSnapshot();
            // A throwing subscriber is skipped so the rest still get the message; the returned
            // count still includes it.
            foreach (var subscriber in subscribers)
                try { subscriber.HandleMessage(message, topic); }
                catch { }

            return subscribers.Length;
        }
    }
}
