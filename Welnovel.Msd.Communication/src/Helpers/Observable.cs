/*
 * Pushes values to subscribers in subscription order. Derived classes call NotifyNext for each
 * value, then NotifyCompleted or NotifyError to end the sequence, after which all subscriptions
 * are dropped. Subscribe returns a handle whose disposal removes that subscription. The delegate
 * overload wraps callbacks in an internal observer so any of them may be left out.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Msd.Communication.Helpers
{
    /// <summary>
    /// A minimal observable. The subscription list has no locking; notifications enumerate a
    /// snapshot, so subscribing or disposing from inside a notification is allowed.
    /// </summary>
    public class Observable<T> : IObservable<T>
    {
        /// <summary>
        /// Duplicates are allowed, so the same observer subscribed twice is notified twice.
        /// </summary>
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = new Subscription(this, observer);
            _subscriptions.Add(subscription);
            return subscription;
        }

        public IDisposable Subscribe(Action<T> onNext, Action onCompleted = null, Action<Exception> onError = null)
        {
            return Subscribe(new Observer(onNext, onCompleted, onError));
        }

        protected void NotifyNext(T value)
        {
            foreach (var subscription in _subscriptions.ToArray())
            {
                subscription.Subscriber.OnNext(value);
            }
        }

        protected void NotifyCompleted()
        {
            foreach (var subscription in _subscriptions.ToArray())
            {
                subscription.Subscriber.OnCompleted();
            }
            // Cleared after the loop, so subscriptions added during the completion callbacks are
            // dropped too and hear nothing later.
            _subscriptions.Clear();
        }

        protected void NotifyError(Exception error)
        {
            foreach (var subscription in _subscriptions.ToArray())
            {
                subscription.Subscriber.OnError(error);
            }
            _subscriptions.Clear();
        }

        /// <summary>
        /// Adapts optional delegates to IObserver; a missing callback makes that notification a
        /// no-op.
        /// </summary>
        private class Observer : IObserver<T>
        {
            private readonly Action<T> _onNext;
            private readonly Action _onCompleted;
            private readonly Action<Exception> _onError;

            void IObserver<T>.OnNext(T value)
            {
                if (_onNext != null)
                {
                    _onNext(value);
                }
            }

            void IObserver<T>.OnCompleted()
            {
                if (_onCompleted != null)
                {
                    _onCompleted();
                }
            }

            void IObserver<T>.OnError(Exception error)
            {
                if (_onError != null)
                {
                    _onError(error);
                }
            }

            public Observer(Action<T> onNext, Action onCompleted, Action<Exception> onError)
            {
                _onNext = onNext;
                _onCompleted = onCompleted;
                _onError = onError;
            }
        }
        
        /// <summary>
        /// A struct, so List.Remove finds it by field equality on parent and observer. Disposing
        /// any copy removes the first entry with the same observer, and a duplicate subscription is
        /// removed by a further dispose.
        /// </summary>
        private struct Subscription : IDisposable
        {
            private readonly Observable<T> _parent;
            public readonly IObserver<T> Subscriber;

            void IDisposable.Dispose()
            {
                // A default instance has no parent, so disposing it does nothing.
                if (_parent != null)
                {
                    _parent._subscriptions.Remove(this);
                }
            }

            public Subscription(Observable<T> parent, IObserver<T> subscriber)
            {
                _parent = parent;
                Subscriber = subscriber;
            }
        }
    }
}
