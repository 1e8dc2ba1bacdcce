/*
 * Watches an object graph for edits by subscribing to PropertyChanged and CollectionChanged on
 * each reachable object that passes the type filters. The constructor walks the graph once with
 * Subscribe. Later events set IsDirty and walk the changed property's value, or the added items,
 * with Subscribe, and the removed items with Unsubscribe. They then re-raise the event as Changed,
 * with the changing object as sender. Dispose walks the graph from the target again with
 * Unsubscribe. Enumerate is the single walker for both directions, chosen by its callback, and is
 * bounded by the depth limit, the type filters and a per-walk visited set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Panel.Common.Helpers
{
    /// <summary>
    /// Tracks changes in any .NET object
    /// </summary>
    [Serializable]
    public class ChangeTracker : NotifyPropertyChanged, IDisposable
    {
        internal const string IsDirtyProp = nameof(IsDirty);

        #region Implement

        private bool _isDirty;
        private readonly Type[] _types;
        private readonly Type[] _rejectedTypes;
        private readonly object _obj;
        private readonly int _maxRecursion;

        /// <summary>
        /// Identity comparison for the visited set, so two distinct objects whose overridden Equals
        /// calls them equal are both walked, and any overridden GetHashCode is ignored.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }

        /// <summary>
        /// Emmited when any tracked object has been changed
        /// </summary>
        [field: NonSerialized]
        public event EventHandler Changed;

        /// <summary>
        /// Setting raises PropertyChanged every time, even when the value is unchanged; the
        /// handlers here only ever set it to true, so clearing it is up to callers.
        /// </summary>
        public bool IsDirty
        {
            get => _isDirty;
            set
            {
                _isDirty = value;
                RaisePropertyChanged(IsDirtyProp);
            }
        }

        public object Target => _obj; 
        #endregion

        #region Methods

        private void OnPropertyChanged(object item, PropertyChangedEventArgs e)
        {
            IsDirty = true;
            // For a null or unknown property name no descriptor is found and the sender itself is
            // re-walked; otherwise only the property's current value is walked, which attaches
            // handlers to a newly assigned child. Subscribe removes before adding, so re-walking
            // an already watched object still leaves one handler.
            PropertyDescriptor property = TypeDescriptor.GetProperties(item).Find(e.PropertyName ?? string.Empty, false);
            Enumerate(property != null ? property.GetValue(item) : item, Subscribe);
            Changed?.Invoke(item, e);
        }

        private void OnCollectionChanged(object collection, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
            // Removed subtrees are detached before added ones are attached, so an object listed in
            // both, as in a Replace with the same instance, ends up subscribed.
            if (e.OldItems != null)
                foreach (var item in e.OldItems)
                    Enumerate(item, Unsubscribe);
            if (e.NewItems != null)
                foreach (var item in e.NewItems)
                    Enumerate(item, Subscribe);
            Changed?.Invoke(collection, e);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Enumerates object tree
        /// </summary>
        protected bool Enumerate(object obj, Func<object, bool> func, int recursion = 0, HashSet<object> visited = null)
        {
            if (obj == null)
                return false;
            // Depth is counted per path, so with the default of 50 the root is depth 1 and
            // anything nested deeper than 50 is skipped. Objects already reached in this walk are
            // skipped, so cycles are walked once.
            if (++recursion > _maxRecursion)
                return false;
            //Check if supported
            if (!_types.Any(type => type.IsInstanceOfType(obj)) || _rejectedTypes.Any(type => type.IsInstanceOfType(obj)))
                return false;
            visited = visited ?? new HashSet<object>(new ReferenceComparer());
            if (!visited.Add(obj))
                return true;
            bool result = func(obj);
            // Items are walked whatever the callback returned, but the loop stops at the first
            // item whose walk returns false, for example a null item, one past the depth limit or
            // one whose callback returned false, and later items are not visited.
            if (obj is IEnumerable enumerable)
                foreach (object item in enumerable)
                    if (item != obj && !Enumerate(item, func, recursion, visited))
                        break;
            // With Subscribe, an object that raises neither event, such as a plain List of view
            // models matched only by the IEnumerable filter, returns false, so its own properties
            // are skipped while its items were still walked above.
            if (result)
                //Walk browsable child properties
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(obj))
                    if (property.IsBrowsable)
                    {
                        object child = property.GetValue(obj);
                        if (child != obj)
                            Enumerate(child, func, recursion, visited);
                    }

            return result;
        }

        /// <summary>
        /// Subscribes to collection and object
        /// </summary>
        /// <param name="obj">object</param>
        protected bool Subscribe(object obj)
        {
            if (obj == null)
                return false;
            bool subscribed = false;
            if (obj is INotifyPropertyChanged notifyProperty)
            {
                notifyProperty.PropertyChanged -= OnPropertyChanged;
                notifyProperty.PropertyChanged += OnPropertyChanged;
                subscribed = true;
            }

            if (obj is INotifyCollectionChanged notifyCollection)
            {
                notifyCollection.CollectionChanged -= OnCollectionChanged;
                notifyCollection.CollectionChanged += OnCollectionChanged;
                subscribed = true;
            }

            return subscribed;
        }

        /// <summary>
        /// Unsubscribes from collection and object
        /// </summary>
        /// <param name="obj">Object</param>
        protected bool Unsubscribe(object obj)
        {
            if (obj == null)
                return false;
            if (obj is INotifyPropertyChanged notifyProperty)
                notifyProperty.PropertyChanged -= OnPropertyChanged;
            if (obj is INotifyCollectionChanged notifyCollection)
                notifyCollection.CollectionChanged -= OnCollectionChanged;
            return true;
        }

        #endregion Helpers

        #region Interface

        /// <summary>
        /// Creates new instance of Change tracker
        /// </summary>
        /// <param name="obj">Object to track</param>
        /// <param name="types">Types supported</param>
        /// <param name="rejectedTypes">Types rejected</param>
        /// <param name="maxRecursion">Maximum recursion depth</param>
        public ChangeTracker(object obj, Type[] types = null, Type[] rejectedTypes = null, int maxRecursion = 50)
        {
            // By covariance, IEnumerable<INotifyPropertyChanged> also matches collections such as
            // a List of some view model type.
            _types = types ?? new Type[]
            {
                typeof(INotifyPropertyChanged),
                typeof(INotifyCollectionChanged),
                typeof(IEnumerable<INotifyPropertyChanged>),
                typeof(IEnumerable<INotifyCollectionChanged>)
            };

            _rejectedTypes = rejectedTypes ?? Type.EmptyTypes;
            _obj = obj;
            _maxRecursion = maxRecursion;
            Enumerate(obj, Subscribe);
        }

        /// <summary>
        /// Disposes change tracker
        /// </summary>
        public void Dispose()
        {
            Enumerate(_obj, Unsubscribe);
        }

        #endregion
    }
}
