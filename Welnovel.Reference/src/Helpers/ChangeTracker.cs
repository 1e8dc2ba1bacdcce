/*
 * Walks an object graph and subscribes to property and collection change notifications on the
 * objects it reaches, setting IsDirty and raising Changed when any of them fires. Enumerate visits
 * only objects matching the configured types, follows enumerable items and browsable properties,
 * and stops at the depth limit or at objects already visited. When a property changes, its new
 * value is walked and subscribed; when a collection changes, removed items are unsubscribed and
 * added ones subscribed. The constructor subscribes the graph once, and this class only ever sets
 * IsDirty to true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Welnovel.Reference.Helpers
{
    [Serializable]
    public class ChangeTracker : NotifyPropertyChanged
    {
        #region Property name

        internal const string IsDirtyProp = "IsDirty";

        #endregion

        #region Private member variables

        private bool _isDirty;
        private readonly Type[] _types;
        private readonly int _maxRecursion;

        /// <summary>
        /// Compares by identity, so objects that override Equals or GetHashCode are still told
        /// apart in the visited set.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
        }

        #endregion

        #region Public eventds

        /// <summary>
        /// The handler list is kept out of serialized data, so subscribers are not serialized along
        /// with the tracker.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler Changed;

        #endregion


        #region Public property

        public bool IsDirty
        {
            get { return _isDirty; }
            set { SetProperty(ref _isDirty, value, IsDirtyProp); }
        }

        #endregion

        #region Private function

        private void OnPropertyChanged(object item, PropertyChangedEventArgs e)
        {
            // Any notification marks the tracker dirty. With a null property name it returns
            // straight away, so nothing is resubscribed and Changed is not raised.
            IsDirty = true;
            if (e.PropertyName == null)
            {
                return;
            }

            // If the name is not a property known to TypeDescriptor, the item itself is walked
            // again. Otherwise only the property's new value is walked, so newly assigned objects
            // get subscribed.
            var descriptor = TypeDescriptor.GetProperties(item)[e.PropertyName];

            Enumerate(descriptor == null ? item : descriptor.GetValue(item), Subscribe);

            if (Changed != null) Changed(item, e);
        }

        private void OnCollectionChanged(object collection, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    // Removed items, and what is reachable from them, stop reporting to this
                    // tracker.
                    Enumerate(item, Unsubscribe);
                }
            }
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    Enumerate(item, Subscribe);
                }
            }

            if (Changed != null) Changed(collection, e);
        }
        #endregion

        #region Protected function

        /// <summary>
        /// Returns false for null, for an object past the depth limit, or for an object that is not
        /// one of _types. Returns true for an object already visited in this walk, and otherwise
        /// returns whatever func returns.
        /// </summary>
        protected bool Enumerate(object obj, Func<object, bool> func, int recursion = 0, HashSet<object> visited = null)
        {
            if (obj == null) return false;

            // Depth is capped by _maxRecursion, default 50; objects already reached in the
            // current walk are skipped, so cyclic graphs are walked only once.
            if (++recursion > _maxRecursion)
                return false;

            // Objects outside _types end the branch; for example a string property is skipped even
            // though it is IEnumerable.
            if (!_types.Any(type=>type.IsInstanceOfType(obj)))   return false;
            visited = visited ?? new HashSet<object>(new ReferenceComparer());
            if (!visited.Add(obj)) return true;

            bool i = func(obj);
            // Items are walked even when func returned false. The first item that returns false,
            // such as a null or unmatched one, stops the rest of that enumerable.
            if (obj is IEnumerable)
                foreach (object item in (IEnumerable) obj)
                    if (item != obj && !Enumerate(item, func, recursion, visited)) break;

            // Properties are followed only when func succeeded. A plain List of notifying objects
            // matches by type, but Subscribe returns false for it, so only its items are walked.
            if (i)
                foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(obj))
                {
                    if (!descriptor.IsBrowsable) continue;
                    object value = descriptor.GetValue(obj);
                    if (value != obj)
                        Enumerate(value, func, recursion, visited);
                }

            return i;
        }

        protected bool Subscribe(object obj)
        {
            if (obj == null) return false;

            bool isChanged = false;
            var notify = obj as INotifyPropertyChanged;
            if (notify != null)
            {
                // Removing before adding leaves exactly one handler per object even when the same
                // graph is walked again.
                notify.PropertyChanged -= OnPropertyChanged;
                notify.PropertyChanged += OnPropertyChanged;
                isChanged = true;
            }
            var collection = obj as INotifyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged -= OnCollectionChanged;
                collection.CollectionChanged += OnCollectionChanged;
                isChanged = true;
            }
            return isChanged;
        }

        /// <summary>
        /// Always reports success, so unsubscribing continues into the properties of every matched
        /// object.
        /// </summary>
        protected bool Unsubscribe(object obj)
        {
            if (obj == null) return false;
            var notify = obj as INotifyPropertyChanged;
            if (notify != null) notify.PropertyChanged -= OnPropertyChanged;
            var collection = obj as INotifyCollectionChanged;
            if (collection != null) collection.CollectionChanged -= OnCollectionChanged;
            return true;
        } 
        #endregion


        public ChangeTracker(object obj, Type[] types = null, int maxRecursion = 50)
        {
            // An IEnumerable of a notifying reference type matches the two generic defaults
            // through covariance.
            _types = types ?? new[] {typeof (INotifyPropertyChanged), typeof(INotifyCollectionChanged),
                                     typeof(IEnumerable<INotifyPropertyChanged>), typeof(IEnumerable<INotifyCollectionChanged>)};
            _maxRecursion = maxRecursion;
            // Subscription happens once, at construction, so only changes made after that are
            // seen.
            Enumerate(obj, Subscribe);
        }
    }
}
