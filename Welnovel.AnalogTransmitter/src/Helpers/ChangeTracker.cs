/*
 * Marks itself dirty whenever anything in an object graph changes, by walking the graph and
 * subscribing to the INotifyPropertyChanged and INotifyCollectionChanged objects it reaches. The
 * constructor starts the walk from a root object. Enumerate does the walk and applies Subscribe or
 * Unsubscribe to each object whose type matches the allowed list. When a property changes, the new
 * value is walked again so newly attached objects get tracked; when a collection changes, removed
 * items are unsubscribed and added items subscribed. Both handlers set IsDirty and then pass the
 * original sender and arguments on through Changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.AnalogTransmitter.Helpers
{
    [Serializable]
    public class ChangeTracker : NotifyPropertyChanged
    {
        internal const string IsDirtyProp = "IsDirty";

        private bool _isDirty;
        private readonly Type[] _types;
        private readonly int _maxRecursion;

        /// <summary>
        /// Compares by identity, so the visited set treats two distinct objects as different even
        /// when their Equals override calls them equal, and is unaffected by hash codes that depend
        /// on mutable state.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }

        #region Public

        /// <summary>
        /// Handlers are excluded from serialization, so a deserialized tracker starts with no
        /// Changed subscribers.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler Changed;

        public bool IsDirty
        {
            get { return _isDirty; }
            set { SetProperty(ref _isDirty, value, IsDirtyProp); }
        }

        #endregion
        #region Handlers

        /// <summary>
        /// The changed property is looked up by name. A null name becomes an empty string, which
        /// matches no descriptor, so a null or unknown name makes the whole item be walked again
        /// instead of just the new value. Subscribe removes before adding, so walking already
        /// tracked objects again does not add duplicate handlers.
        /// </summary>
        private void OnPropertyChanged(object item, PropertyChangedEventArgs e)
        {
            IsDirty = true;
            var pd = TypeDescriptor.GetProperties(item)[e.PropertyName ?? string.Empty];
            this.Enumerate(pd == null ? item : pd.GetValue(item), Subscribe);
            if (Changed != null) Changed(item, e);
        }

        /// <summary>
        /// A Reset event carries neither OldItems nor NewItems, so it only sets IsDirty and raises
        /// Changed.
        /// </summary>
        private void OnCollectionChanged(object collection, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
            if (e.OldItems != null) foreach (var obj in e.OldItems) this.Enumerate(obj, Unsubscribe);
            if (e.NewItems != null) foreach (var obj in e.NewItems) this.Enumerate(obj, Subscribe);
            if (Changed != null) Changed(collection, e);
        }

        #endregion
        #region Protected

        /// <summary>
        /// Walks obj depth first. It checks depth and type, records obj in the visited set shared
        /// by the whole walk, and applies func. It then recurses into enumerated items and, only
        /// when func returned true, into browsable property values. recursion is passed by value,
        /// so siblings share their parent's depth; with the default limit of 50 the root is at
        /// depth 1 and anything at depth 51 is skipped. Returns false for null, too deep or
        /// unmatched objects, and true for objects already visited.
        /// </summary>
        protected bool Enumerate(object obj, Func<object, bool> func, int recursion = 0, HashSet<object> visited = null)
        {
            // Recursion.
            if (obj == null) return false;
            // Depth limit; objects already reached in this walk are skipped, so cycles are walked once.
            if (++recursion > _maxRecursion) return false;

            // Validate type.
            if (!Array.Exists(_types, type => type.IsInstanceOfType(obj))) return false;
            visited = visited ?? new HashSet<object>(new ReferenceComparer());
            if (!visited.Add(obj)) return true;

            // Execute.
            var result = func(obj);

            // Attached to collection items.
            // NOTE: not ideal since "obj is IEnumerable == true" might not result
            // in supporting "INotifyCollectionChanged" or even "IEnumerable"...
            // especially custom collections/dictionaries, etc.
            var en = obj as IEnumerable; 
            // A false result from an item (null, too deep, unmatched type, or func returning
            // false) stops this loop, so later items of that collection are not walked. An item
            // that is the collection itself is skipped.
            if (en != null)
                foreach (var item in en)
                    if (item != obj && !this.Enumerate(item, func, recursion, visited))
                        break;

            // Attached to properties.
            if (result)
                foreach (
                    var pd in
                        TypeDescriptor.GetProperties(obj).Cast<PropertyDescriptor>().Where(pd => pd.IsBrowsable))
                {
                    var value = pd.GetValue(obj);
                    // Direct self-references are skipped here; longer cycles are stopped by the
                    // visited set.
                    if (value != obj) this.Enumerate(value, func, recursion, visited);
                }

            // Done.
            return result;
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription per object, however
        /// many times a walk reaches it. Returns true only for objects implementing one of the two
        /// interfaces, which is what lets Enumerate descend into their properties.
        /// </summary>
        protected bool Subscribe(object obj)
        {
            if (obj == null) return false;
            var result = false;

            // Subscribe to property changes.
            var inpc = obj as INotifyPropertyChanged;
            if (inpc != null)
            {
                inpc.PropertyChanged -= this.OnPropertyChanged;
                inpc.PropertyChanged += this.OnPropertyChanged;
                result = true;
            }

            // Subscribe to collection changes.
            var incc = obj as INotifyCollectionChanged;
            if (incc != null)
            {
                incc.CollectionChanged -= this.OnCollectionChanged;
                incc.CollectionChanged += this.OnCollectionChanged;
                result = true;
            }

            // Done.
            return result;
        }

        /// <summary>
        /// Returns true for any non-null object, so the walk continues into the properties of
        /// removed items and detaches their children too.
        /// </summary>
        protected bool Unsubscribe(object obj)
        {
            if (obj == null) return false;

            // Unsubscribe to property changes.
            var inpc = obj as INotifyPropertyChanged;
            if (inpc != null) inpc.PropertyChanged -= this.OnPropertyChanged;

            // Unsubscribe to collection changes.
            var incc = obj as INotifyCollectionChanged;
            if (incc != null) incc.CollectionChanged -= this.OnCollectionChanged;

            // Done.
            return true;
        }
        #endregion
        #region ** ctor

        /// <summary>
        /// Without types, an object is walked only if it implements one of the two notification
        /// interfaces or is a sequence of such objects.
        /// </summary>
        public ChangeTracker(object obj, Type[] types = null, int maxRecursion = 50)
        {
            // Setup.
            _types = types ?? new[]
                             {
                                 typeof (INotifyPropertyChanged), 
                                 typeof (INotifyCollectionChanged),
                                 typeof (IEnumerable<INotifyPropertyChanged>),
                                 typeof (IEnumerable<INotifyCollectionChanged>) 
                             };

            _maxRecursion = maxRecursion;

            // Start tracking.
            this.Enumerate(obj, Subscribe);
        }
        #endregion
    }
}
