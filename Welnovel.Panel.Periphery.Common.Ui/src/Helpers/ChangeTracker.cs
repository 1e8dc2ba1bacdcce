using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Periphery.Common.Helpers;

namespace Welnovel.Panel.Periphery.Common.Ui.Helpers
{
    /// <summary>
    /// Track change of certain objects
    /// </summary>
    [Serializable]
    public class ChangeTracker : NotifyPropertyChanged
    {
        internal const string IsDirtyProp = "IsDirty";
        bool _isDirty;
        readonly Type[] _types;
        readonly int _maxRecursion;

        sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }

        /// <summary>
        /// Fires when anything changes in the subscribed tree
        /// </summary>
        [field: NonSerialized]
        public event EventHandler Changed;

        /// <summary>
        /// Gets or sets a flag indicating that subscribed tree was modified
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                SetProperty(ref _isDirty, value, IsDirtyProp);
            }
        }

        /// <summary>
        /// Hook for all INotifyPropertyChanged objects
        /// </summary>
        /// <param name="item">Object raising event</param>
        /// <param name="e">Event args</param>
        private void OnPropertyChanged(object item, PropertyChangedEventArgs e)
        {
            // Any change marks the tree dirty. Nothing here resets it, so callers must clear
            // IsDirty after saving.
            IsDirty = true;

            // Resubscribes the changed property's new value so objects assigned later are tracked
            // too. Unknown or null names fall back to rescanning the raising object.
            var property = TypeDescriptor.GetProperties(item)[e.PropertyName ?? string.Empty];

            Enumerate(property == null ? item : property.GetValue(item), Subscribe);

            if (this.Changed != null)
            {
                Changed(item, e);
            }
        }

        /// <summary>
        /// Hook for all INotifyCollectionChanged objects
        /// </summary>
        /// <param name="collection">Object raising event</param>
        /// <param name="e">Event args</param>
        private void OnCollectionChanged(object collection, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
            
            // unsubscripe all old items
            if (e.OldItems != null)
                foreach (var item in e.OldItems)
                    Enumerate(item, Unsubscribe, 0);
            
            // subscribe all new items
            if (e.NewItems != null)
                foreach (var item in e.NewItems)
                    Enumerate(item, Subscribe, 0);

            if (this.Changed != null)
            {
                this.Changed(collection, e);
            }
        }

        /// <summary>
        /// Enumerating through nested nodes recursively
        /// </summary>
        /// <param name="obj">Object to subscribe, or nested collection tree to subscribe</param>
        /// <param name="func">Function to execute in each node</param>
        /// <param name="recursion">current recursion level</param>
        /// <param name="visited">Objects already reached in this walk, skipped so that cycles are walked once</param>
        /// <returns>Subscribing result - true/false</returns>
        protected bool Enumerate(object obj, Func<object, bool> func, int recursion = 0, HashSet<object> visited = null)
        {
            // root level
            if (obj == null)
            {
                return false;
            }

            // depth exception guard
            if (++recursion > _maxRecursion)
            {
                return false;
            }

            // some of specified types
            if (!_types.Any(type => type.IsInstanceOfType(obj)))
            {
                return false;
            }
            visited = visited ?? new HashSet<object>(new ReferenceComparer());
            if (!visited.Add(obj))
            {
                return true;
            }

            // func is applied before the children, so a node is hooked even when the walk into it
            // stops early.
            bool result = func(obj);
            var collection = obj as System.Collections.IEnumerable;
            if (collection != null)
                foreach (var item in collection)
                {
                    // do not subscribe to unsafe collections
                    if (item != obj && !Enumerate(item, func, recursion, visited))
                    {
                        break;
                    }
                }

            // Properties are walked only for nodes that func accepted. Only browsable properties
            // are read, and a self-reference is skipped.
            if (result)
                // iterate through properties of specified types
                foreach (var o in TypeDescriptor.GetProperties(obj))
                {
                    var pdcObj = (PropertyDescriptor)o;
                    if (pdcObj.IsBrowsable)
                    {
                        var nested = pdcObj.GetValue(obj);
                        if (nested != obj)
                            Enumerate(nested, func, recursion, visited);
                    }
                }

            return result;
        }

        /// <summary>
        /// Subscribing to object events
        /// </summary>
        /// <param name="obj">Object to subscribe</param>
        /// <returns>Subscribing result - true/false</returns>
        protected bool Subscribe(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            bool success = false;
            var propChanged = obj as INotifyPropertyChanged;
            if (propChanged != null)
            {
                // The handler is removed before it is added, so repeated subscription of the same
                // object never produces duplicate handlers.
                propChanged.PropertyChanged -= new PropertyChangedEventHandler(this.OnPropertyChanged);
                propChanged.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
                success = true;
            }
            var collectionChanged = obj as INotifyCollectionChanged;
            if (collectionChanged != null)
            {
                collectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnCollectionChanged);
                collectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnCollectionChanged);
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Unsubscribing to object events
        /// </summary>
        /// <param name="obj">Object to unsubscribe</param>
        /// <returns>Unsubscribing result - true/false</returns>
        protected bool Unsubscribe(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var propChanged = obj as INotifyPropertyChanged;
            if (propChanged != null)
            {
                propChanged.PropertyChanged -= new PropertyChangedEventHandler(this.OnPropertyChanged);
            }
            var collectionChanged = obj as INotifyCollectionChanged;
            if (collectionChanged != null)
            {
                collectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnCollectionChanged);
            }

            // Always reports success, so the walk continues through the whole removed subtree.
            return true;
        }

        /// <summary>
        /// Creates tracker o given node tree
        /// </summary>
        /// <param name="obj">Root node to subscribe</param>
        /// <param name="types">Types to subscribe to</param>
        /// <param name="maxRecursion">Maximal nesting level</param>
        public ChangeTracker(object obj, Type[] types = null, int maxRecursion = 50)
        {
            // default collection of types to subscribe
            _types = types ?? new[]
            {
                typeof (INotifyPropertyChanged),
                typeof (INotifyCollectionChanged),
                typeof (IEnumerable<INotifyPropertyChanged>),
                typeof (IEnumerable<INotifyCollectionChanged>)
            };
            _maxRecursion = maxRecursion;
            Enumerate(obj, Subscribe);
        }
    }

    /// <summary>
    /// Tools to allow grouped properties ineditng in grid 
    /// </summary>
    public static class GroupEditDataGrid
    {
        public static readonly DependencyProperty IsGroupEditProperty;

        static GroupEditDataGrid()
        {
            IsGroupEditProperty = DependencyProperty.RegisterAttached("IsGroupEdit", typeof(bool), typeof(GroupEditDataGrid), new UIPropertyMetadata(false, OnIsGroupEditChanged));
        }

        public static bool GetIsGroupEdit(DataGrid dataGrid)
        {
            return (bool)dataGrid.GetValue(IsGroupEditProperty);
        }

        public static void SetIsGroupEdit(DataGrid dataGrid, bool value)
        {
            dataGrid.SetValue(IsGroupEditProperty, value);
        }

        static void OnIsGroupEditChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var dg = depObj as DataGrid;
            if (dg == null)
                return;

            // Always detached first, so toggling the property on never attaches the handler twice.
            dg.CellEditEnding -= CellEditEnding;

            if (!(e.NewValue is bool) || !(bool)e.NewValue)
                return;

            dg.CellEditEnding += CellEditEnding;
        }

        static void CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var dg = sender as DataGrid;

            if (dg == null)
                return;

            if (dg.SelectedItems == null)
                return;

            // A single-row edit needs no propagation. Zero selected rows passes through, but then
            // there are no other items to copy to.
            if (dg.SelectedItems.Count == 1)
                return;

            if (e.EditAction == DataGridEditAction.Commit)
            {
                object row = e.Row.DataContext;
                if (row == null)
                    return;

                // The handler is detached while committing so the nested CellEditEnding does not
                // re-enter. The two commits finish the cell and then the row, so the source row
                // holds the new value before it is read.
                dg.CellEditEnding -= CellEditEnding;
                dg.CommitEdit();
                dg.CommitEdit();
                dg.CellEditEnding += CellEditEnding;

                DataGridColumn column = e.Column;
                if (column == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(column.SortMemberPath))
                {
                    return;
                }

                // SortMemberPath names the bound properties, with several separated by ';'. A
                // column without one is not propagated.
                IEnumerable<string> properties = column.SortMemberPath.Split(';').Where(p => !string.IsNullOrEmpty(p));
                foreach (string property in properties)
                {
                    object newValue = row.GetValue(property);
                    // Copies the edited row's value to every other selected row. Rows whose path
                    // cannot be resolved are skipped silently by SetValue.
                    IEnumerable<object> items = dg.SelectedItems.Cast<object>().Where(item => item != row);
                    foreach (var item in items)
                        item.SetValue(property, newValue);
                }
            }
        }

        /// <summary>
        /// Gets value of object property specified via property queue path
        /// </summary>
        /// <param name="source">Object to take value from</param>
        /// <param name="pathArray">Property queue path, as IEnumerable&lt;string&gt;</param>
        /// <returns></returns>
        public static object GetValue(this object source, IEnumerable<string> pathArray)
        {
            if (source == null || pathArray == null)
            {
                return null;
            }

            var length = pathArray.Count();
            if (length == 0)
            {
                return null;
            }

            var type = source.GetType();
            var element = pathArray.First();
            // "Items[2]" selects the item at zero-based position 2. The index is stored plus one,
            // so 3, and counted down while iterating, reaching the item at the third step.
            // int.Parse throws on a non-numeric index.
            var multi = element.Split('[');
            var index = -1;
            if (multi.Count() > 1)
            {
                element = multi[0];
                index = int.Parse(multi[1].Split(']').First()) + 1;
            }

            var prop = type.GetProperty(element);
            if (prop == null)
            {
                return null;
            }

            var val = prop.GetValue(source, null);
            // The last path segment returns the value as-is, even when it is a collection, and any
            // index on it is ignored.
            if (length == 1)
            {
                return val;
            }

            var collection = val as System.Collections.IEnumerable;
            // not a collection
            if (collection == null)
            {
                if (val != null)
                {
                    return val.GetValue(pathArray.Skip(1));
                }

                return null;
            }

            // An intermediate collection needs an explicit index, so a path such as "Items.Name"
            // returns null.
            if (index < 0)
            {
                return null;
            }

            foreach (var item in collection)
            {
                index--;
                if (index <= 0)
                {
                    return item.GetValue(pathArray.Skip(1));
                }
            }
            // this point should not tbe reached nominally
            return null;
        }
        
        /// <summary>
        /// Gets value of object property specified via property dot delimited path (i.e. Method.Name) as simple string
        /// </summary>
        /// <param name="source">Object to take value from</param>
        /// <param name="path">Dot delimited property path, simple string</param>
        /// <returns>Object, whatever returned by property get</returns>
        public static object GetValue(this object source, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            // "Method.Name" becomes ["Method", "Name"]. An empty path yields null rather than the
            // source itself.
            return source.GetValue(path.Split('.'));
        }

        /// <summary>
        /// Sets value of object property specified via property queue path
        /// </summary>
        /// <param name="source">Object to set value to</param>
        /// <param name="pathArray">Property queue path, as IEnumerable&lt;string&gt;</param>
        /// <param name="value">Value to set</param>
        /// <returns>Indicates if succeeded</returns>
        public static bool SetValue(this object source, IEnumerable<string> pathArray, object value)
        {
            if (source == null)
            {
                return false;
            }

            // Unlike GetValue, a null path throws here instead of returning false.
            var length = pathArray.Count();
            if (length == 0)
            {
                return false;
            }

            var type = source.GetType();
            var element = pathArray.First();
            var multi = element.Split('[');
            var index = -1;
            if (multi.Count() > 1)
            {
                element = multi[0];
                index = int.Parse(multi[1].Split(']').First()) + 1;
            }

            var info = type.GetProperty(element);
            if (info == null)
            {
                return false;
            }

            if (length == 1)
            {
                // Throws if the property is read-only or the value type does not match.
                info.SetValue(source, value, null);
                return true;
            }

            object val = info.GetValue(source, null);

            var collection = val as System.Collections.IEnumerable;
            // not a collection
            if (collection == null)
            {
                if (val != null)
                {
                    return val.SetValue(pathArray.Skip(1), value);
                }
                return false;
            }

            if (index < 0)
            {
                return false;
            }

            foreach (var item in collection)
            {
                index--;
                if (index <= 0)
                {
                    return item.SetValue(pathArray.Skip(1), value);
                }
            }

            return false;
        }

        /// <summary>
        /// Gets value of object property specified via property dot delimited path (i.e. Method.Name) as simple string
        /// </summary>
        /// <param name="source">Object to set value to</param>
        /// <param name="path">Dot delimited property path, simple string</param>
        /// <param name="value">Value to set</param>
        /// <returns>Indicates if succeeded</returns>
        public static bool SetValue(this object source, string path, object value)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            return source.SetValue(path.Split('.'), value);
        }
    }

    /// <summary>
    /// Pairs a reflected property with the object that owns it. Value reads and writes that owner,
    /// and throws if PropertyInfo is unset.
    /// </summary>
    public class PropertyWrapper
    {
        public System.Reflection.PropertyInfo PropertyInfo { get; set; }
        public string Path { get; set; }
        public object PropertyOwner { get; set; }
        public object RootObject { get; set; }

        public object Value
        {
            get
            {
                return PropertyInfo.GetValue(PropertyOwner, null);
            }
            set
            {
                PropertyInfo.SetValue(PropertyOwner, value, null);
            }
        }
    }
}
