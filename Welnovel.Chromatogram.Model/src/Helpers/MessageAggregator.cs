/*
 * Delivers messages by message type and an optional token to subscribers that are held only
 * through weak references. Subscribe stores each subscriber in a list for its (type, token) pair,
 * created on first use. Publish calls HandleMessage on each live subscriber synchronously, on the
 * caller's thread, while holding that list's lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.Model.Helpers
{
    #region Subscribers
    internal class Subscribers<TMessage> : IEnumerable<ISubscriber<TMessage>>
    {
        private readonly List<WeakReference> _list = new List<WeakReference>();

        public int Remove(ISubscriber<TMessage> subscriber)
        {
            // Besides the given subscriber, this drops each reference whose target has been
            // collected, so every Add and Remove also prunes the list.
            return _list.RemoveAll(reference => !(reference.Target is ISubscriber<TMessage>) || (ISubscriber<TMessage>)reference.Target == subscriber);
        }

        public void Add(ISubscriber<TMessage> subscriber)
        {
            // Removing first means that subscribing twice still leaves a single entry.
            Remove(subscriber);
            _list.Add(new WeakReference(subscriber));
        }

        public IEnumerator<ISubscriber<TMessage>> GetEnumerator()
        {
            return _list
                .Select(reference => new {reference, subscriber = reference.Target as ISubscriber<TMessage>})
                .Where(@t => @t.subscriber != null)
                .Select(@t => @t.subscriber)
                .GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
    #endregion

    #region MessageAggregator static class
    public static class MessageAggregator
    {
        #region Инициализация
        private static readonly Dictionary<Tuple<Type, string>, object> Dictionary = new Dictionary<Tuple<Type, string>, object>();

        private static Subscribers<TMessage> GetSubscribers<TMessage>(bool create, string token)
        {
            var pair = Tuple.Create(typeof(TMessage), token);
            lock (Dictionary)
            {
                object result;
                if (Dictionary.TryGetValue(pair, out result)) return (Subscribers<TMessage>)result;
                var list = new Subscribers<TMessage>();
                // When creation is not allowed, a fresh empty list is returned and not stored, so
                // Unsubscribe and Publish on an unknown key do nothing and add no entry.
                if (create) Dictionary.Add(pair, list);
                return list;
            }
        }
        #endregion

        #region Методы Subscribe / Unsubscribe / Publish
        public static void Subscribe<TMessage>(ISubscriber<TMessage> subscriber, string token = null)
        {
            var sublist = GetSubscribers<TMessage>(true, token);
            lock (sublist)
            {
                sublist.Add(subscriber);
            }
        }

        public static void Unsubscribe<TMessage>(ISubscriber<TMessage> subscriber, string token = null)
        {
            var sublist = GetSubscribers<TMessage>(false, token);
            lock (sublist)
            {
                sublist.Remove(subscriber);
            }
        }

        public static void Publish<TMessage>(TMessage message, string token = null)
        {
            var sublist = GetSubscribers<TMessage>(false, token);
            lock (sublist)
            {
                // The snapshot lets a handler subscribe or unsubscribe on this same list without
                // disturbing the loop, since the lock is re-entrant for the publishing thread.
                foreach (var subscriber in sublist.ToList())
                {
                    try
                    {
                        // An exception from one subscriber is swallowed, so the remaining
                        // subscribers still receive the message.
                        subscriber.HandleMessage(message);
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion
    }
    #endregion
}
