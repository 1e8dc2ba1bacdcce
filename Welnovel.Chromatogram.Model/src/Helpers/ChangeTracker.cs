/*
 * Watches an object graph for changes and keeps a dirty flag. The constructor walks the graph from
 * the given root and attaches handlers to each reachable object of an allowed type that raises
 * PropertyChanged or CollectionChanged. When one of them fires, IsDirty is set. A changed value or
 * added items are walked and subscribed, and removed items are walked and unsubscribed. Changed is
 * then raised with the original sender and arguments.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Chromatogram.Model.Helpers
{
    /// <summary>
    /// Трекер изменений
    /// </summary>
    [Serializable]
    public class ChangeTracker : NotifyPropertyChanged
    {
        internal const string IsDirtyProp = "IsDirty";

        /// <summary>
        /// Событие изменения
        /// </summary>
        [field: NonSerialized]
        public event EventHandler Changed;

        #region Поля/свойства

        /// <summary>
        /// Compares by identity, so the visited set treats two distinct objects as different even
        /// when their own Equals calls them equal.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }

        private bool _isDirty;
        /// <summary>
        /// Были ли изменения
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set { SetProperty(ref _isDirty, value, IsDirtyProp); }
        }

        /// <summary>
        /// Разрешенные типы
        /// </summary>
        private readonly Type[] _types;

        /// <summary>
        /// Максимальная глубина рекурсии
        /// </summary>
        private readonly int _maxRecursion;
        #endregion

        #region Методы

        private void OnPropertyChanged(object item, PropertyChangedEventArgs e)
        {
            // A null or unknown property name finds no descriptor, and then the whole item is
            // walked again instead of a single property value.
            var property = TypeDescriptor.GetProperties(item)[e.PropertyName ?? string.Empty];
            // A change to a non-browsable property leaves both IsDirty and Changed untouched.
            if (property != null && !property.IsBrowsable) return;

            IsDirty = true;
            Enumerate(property == null ? item : property.GetValue(item), Subscribe);

            if (Changed != null) Changed(item, e);
        }

        private void OnCollectionChanged(object collection, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;

            if (e.OldItems != null) foreach (var item in e.OldItems) Enumerate(item, Unsubscribe);
            if (e.NewItems != null) foreach (var item in e.NewItems) Enumerate(item, Subscribe);

            if (Changed != null) Changed(collection, e);
        }

        /// <summary>
        /// Returns false for a null, too-deep or disallowed object, true for an object already seen
        /// in this walk, and otherwise the result of func. recursion is passed by value, so it
        /// counts depth and not nodes: with maxRecursion 50 the root is at depth 1, and objects 50
        /// levels down are still visited.
        /// </summary>
        protected bool Enumerate(object obj, Func<object, bool> func, int recursion = 0, HashSet<object> visited = null)
        {
            if (obj == null) return false;
            if (++recursion > _maxRecursion) return false;

            if (!_types.Any(type => type.IsInstanceOfType(obj))) return false;
            // Objects already reached in this walk are skipped, so cycles are walked once.
            visited = visited ?? new HashSet<object>(new ReferenceComparer());
            if (!visited.Add(obj)) return true;

            var result = func(obj);

            var enumerable = obj as System.Collections.IEnumerable;
            if (enumerable != null)
            {
                foreach (var child in enumerable)
                {
                    if (child == obj) continue;
                    // The scan of items stops at the first child that yields false, such as a null
                    // item or one outside the allowed types.
                    if (!Enumerate(child, func, recursion, visited)) break;
                }
            }

            // Properties are followed only when func returned true; with Subscribe, that means the
            // object itself raises change events.
            if (result)
            {
                foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(obj))
                {
                    if (!descriptor.IsBrowsable) continue;

                    var child = descriptor.GetValue(obj);
                    if (child == obj) continue;
                    Enumerate(child, func, recursion, visited);
                }
            }

            return result;
        }

        protected bool Subscribe(object obj)
        {
            if (obj == null) return false;

            var result = false;
            var npc = obj as INotifyPropertyChanged;
            if (npc != null)
            {
                // Removing before adding keeps a single handler on an object that repeated walks
                // reach more than once.
                npc.PropertyChanged -= OnPropertyChanged;
                npc.PropertyChanged += OnPropertyChanged;
                result = true;
            }

            var ncc = obj as INotifyCollectionChanged;
            if (ncc != null)
            {
                ncc.CollectionChanged -= OnCollectionChanged;
                ncc.CollectionChanged += OnCollectionChanged;
                result = true;
            }

            return result;
        }

        protected bool Unsubscribe(object obj)
        {
            if (obj == null) return false;

            var npc = obj as INotifyPropertyChanged;
            if (npc != null) npc.PropertyChanged -= OnPropertyChanged;

            var ncc = obj as INotifyCollectionChanged;
            if (ncc != null) ncc.CollectionChanged -= OnCollectionChanged;

            // Always returns true, so Enumerate goes on into the properties of removed items.
            return true;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ChangeTracker(object obj, Type[] types = null, int maxRecursion = 50) 
        {
            // IEnumerable<T> is covariant, so a List of any INotifyPropertyChanged class matches
            // these default types.
            _types = types ?? new[]
            {
                typeof (INotifyPropertyChanged), typeof (INotifyCollectionChanged),
                typeof (IEnumerable<INotifyPropertyChanged>), typeof (IEnumerable<INotifyCollectionChanged>),
            };
            _maxRecursion = maxRecursion;

            Enumerate(obj, Subscribe);
        }
        #endregion

    }
}
