/*
 * Keeps a list of objects of one type in step with a chosen editing object. When a property of the
 * editing object changes, the same value goes to the matching property of every other object, and
 * items added to, removed from or cleared out of its lists are mirrored in the matching lists.
 * GetProperties walks each object by reflection into PropertyWrapper entries keyed by a dotted
 * path such as "Config.Items[0].Name", and grouping by that path links the entries that correspond
 * across objects. A ChangeTracker built around the editing object feeds the handler once
 * StartWatching subscribes, and Changed follows each handled event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace Welnovel.Panel.Periphery.Common.Ui.Helpers
{
    public class Merger<T> : IDisposable
    {
        #region Members

        readonly IList<T> _source;
        readonly T _editingObject;
        readonly ChangeTracker _tracker;
        /// <summary>
        /// _flatProps holds one wrapper per reachable property and nested list of every source
        /// object, and _groupedProps buckets those same wrappers by path; Recompose rebuilds both
        /// at once and AddItem extends both together, so they must not be changed separately.
        /// </summary>
        List<PropertyWrapper> _flatProps;
        IList<IGrouping<string, PropertyWrapper>> _groupedProps;
        /// <summary>
        /// Guards subscription and every change to the two property lists; Monitor locks are
        /// reentrant, so AddItem can lock again while the tracker handler already holds the lock.
        /// </summary>
        readonly object _sync = new object();

        #endregion

        #region Constructors

        public Merger(IList<T> source, T editingObject = default(T))
        {
            _source = source;
            // With an empty list nothing else is set: the editing object stays default, there is
            // no tracker, and StartWatching and StopWatching do nothing.
            if (source.Count == 0) return;

            // Without an explicit editing object the last item is used, so with three items the
            // one at index 2 becomes the source of changes.
            _editingObject = editingObject == null ? source[source.Count - 1] : editingObject;
            if (_source.Count < 2) return;

            // The property map must exist before the tracker is created, because the handler
            // searches _flatProps on every event.
            Recompose();

            _tracker = new ChangeTracker(_editingObject, null, 50);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Method recompose flat and grouped properties.
        /// </summary>
        void Recompose()
        {
            // Each object is its own root and has no starting path, so every path begins with its
            // runtime type name; two objects of the same type both produce "Config.Name", while
            // objects of different runtime types never share a group.
            _flatProps = _source.SelectMany(s => GetProperties(s, s, null)).ToList();

            RecomposeGroups();
        }

        /// <summary>
        /// Method recompose grouped properties.
        /// </summary>
        void RecomposeGroups()
        {
            _groupedProps = _flatProps.GroupBy(p => p.Path).ToList();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Method subscrbe event for watch.
        /// </summary>
        public void StartWatching()
        {
            if (_tracker == null) return;

            lock (_sync)
                _tracker.Changed += EditingObjectChaged;
        }

        /// <summary>
        /// Method unsubscrbe event for watch.
        /// </summary>
        public void StopWatching()
        {
            if (_tracker == null) return;

            lock (_sync)
                _tracker.Changed -= EditingObjectChaged;
        }

        /// <summary>
        /// Canonical property.
        /// </summary>
        public T EditingObject { get { return _editingObject; } }

        #endregion

        #region Tracker event

        void EditingObjectChaged(object sender, EventArgs e)
        {
            lock (_sync)
            {
                if (e is PropertyChangedEventArgs)
                {
                    var args = e as PropertyChangedEventArgs;
                    if (args.PropertyName != null)
                    {
                        // Takes the first wrapper owned by the sender whose path ends with the
                        // changed name; a settings object reporting "Port" matches
                        // "Config.Settings.Port". A null property name is ignored.
                        var prop = _flatProps.FirstOrDefault(p => p.PropertyOwner == sender && p.Path.EndsWith("." + args.PropertyName));
                        if (prop == null) return;

                        var grProp = _groupedProps.FirstOrDefault(gp => gp.Key == prop.Path);
                        if (grProp == null) return;

                        // The group also holds the editing object's own wrapper, so that wrapper
                        // is assigned its current value along with every copy.
                        foreach (var cp in grProp)
                            cp.Value = prop.Value;
                    }
                }
                
                if (e is NotifyCollectionChangedEventArgs)
                {
                    var args = e as NotifyCollectionChangedEventArgs;
                    // For collection changes the sender is a list, and the wrapper it owns is the
                    // one GetProperties adds for a list reached through a property, with a path
                    // such as "Config.Items".
                    var prop = _flatProps.FirstOrDefault(p => p.PropertyOwner == sender);
                    if (prop != null)
                    {
                        // Wrappers with the same path but another owner are the corresponding
                        // lists in the other objects; OfType drops any owner that is not an IList.
                        var lists = _flatProps.Where(p => p.Path == prop.Path && p.PropertyOwner != prop.PropertyOwner).Select(p => p.PropertyOwner).OfType<IList>().ToArray();
                        switch (args.Action)
                        {
                            // Replaced and moved items are not mirrored.
                            case NotifyCollectionChangedAction.Replace:
                            case NotifyCollectionChangedAction.Move:
                                break;
                            case NotifyCollectionChangedAction.Add:
                                foreach (var newItem in args.NewItems)
                                {
                                    // The added item is taken to sit at the end: after an add to a
                                    // list of two items, Count is 3 and the item's wrappers get
                                    // paths under "Config.Items[2]".
                                    AddItem(newItem, (IList)prop.PropertyOwner, prop.Path + string.Format("[{0}]", ((IList)prop.PropertyOwner).Count - 1));
                                    foreach (var collection in lists)
                                    {
                                        // Each other object gets its own copy through a
                                        // BinaryFormatter round trip, so items must be
                                        // serializable and no two objects share an item; each copy
                                        // is registered under the same path, so later edits of the
                                        // new item propagate.
                                        var newItemDeepClone = Serializer.DeepClone(newItem);
                                        collection.Add(newItemDeepClone);
                                        AddItem(newItemDeepClone, collection, prop.Path + string.Format("[{0}]", collection.Count - 1));
                                    }
                                }
                                break;
                            case NotifyCollectionChangedAction.Remove:
                                // Each other list loses the item at OldStartingIndex, and the map
                                // is rebuilt because later items now sit at shifted indices in
                                // their paths.
                                foreach (var collection in lists)
                                    collection.RemoveAt(args.OldStartingIndex);
                                Recompose();
                                break;
                            case NotifyCollectionChangedAction.Reset:
                                // A reset empties the other lists instead of copying the editing
                                // list's new content, then rebuilds the map.
                                foreach (var collection in lists)
                                    collection.Clear();
                                Recompose();
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }

                // Raised while the lock is still held; the two early returns for property changes
                // skip it when no wrapper or group matches.
                RaiseChanged();
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Registers wrappers for a newly added list item. An IGrouping cannot be changed, so a
        /// matching group is copied, extended with the new wrapper and regrouped into one new group
        /// that replaces the old one at the same index; a path with no group yet is appended.
        /// </summary>
        void AddItem(object newItem, IList ownerObject, string path)
        {
            lock (_sync)
            {
                var props = GetProperties(newItem, ownerObject, path);
                _flatProps.AddRange(props);

                foreach (var newProp in props)
                {
                    var wrapper = newProp;
                    var grProp = _groupedProps.FirstOrDefault(gr => gr.Key == wrapper.Path);
                    int old = _groupedProps.IndexOf(grProp);
                    var list = grProp == null ? new List<PropertyWrapper>() : grProp.ToList();
                    list.Add(newProp);
                    var newGrProp = list.GroupBy(p => p.Path).FirstOrDefault();

                    if (old > -1)
                        _groupedProps[old] = newGrProp;
                    else
                        _groupedProps.Add(newGrProp);
                }
            }
        }

        /// <summary>
        /// Recursive walk that appends to one shared props list and returns it; root is stored on
        /// every wrapper, initPath is the path of source, and parentPropertyInfo is the property
        /// through which source was reached.
        /// </summary>
        static IList<PropertyWrapper> GetProperties(object source, object root, string initPath, IList<PropertyWrapper> props = null, PropertyInfo parentPropertyInfo = null)
        {
            if (null == props) props = new List<PropertyWrapper>();

            if (null == source) return props;

            if (string.IsNullOrEmpty(initPath)) initPath = source.GetType().Name;

            // A list is not reflected over: each element is walked under an indexed path such as
            // "Config.Items[0]", and the list itself gets a wrapper only when it was reached
            // through a property.
            if (source is IList)
            {
                var list = source as IList;

                int index = 0;
                foreach (var item in list)
                    GetProperties(item, root, initPath + string.Format("[{0}]", index++), props);

                if (parentPropertyInfo != null)
                    props.Add(new PropertyWrapper
                    {
                        Path = string.Format("{0}", initPath),
                        PropertyOwner = source,
                        PropertyInfo = parentPropertyInfo,
                        RootObject = root,
                    });

                return props;
            }
            // An exception, for example from a property getter, silently ends the walk of this
            // object's remaining properties and keeps what was already collected.
            try
            {
                // Only readable properties that are also writable or whose type implements IList
                // are taken, so read-only collection properties are still followed for their
                // items.
                foreach (var propertyInfo in source.GetType().GetProperties().Where(p => p.CanRead && (p.CanWrite || p.PropertyType.GetInterfaces().Any(i => i == typeof(IList)))))
                {
                    var tmpValue = propertyInfo.GetValue(source, null);
                    props.Add(new PropertyWrapper
                    {
                        Path = string.Format("{0}.{1}", initPath, propertyInfo.Name),
                        PropertyOwner = source,
                        PropertyInfo = propertyInfo,
                        RootObject = root,
                    });
                    GetProperties(tmpValue, root, string.Format("{0}.{1}", initPath, propertyInfo.Name), props, propertyInfo);
                }
            }
            catch
            {
            }
            return props;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            StopWatching();
        }

        #endregion

        #region Event
        public event EventHandler Changed;
        protected virtual void RaiseChanged()
        {
            // The delegate is copied first, so a handler removed between the null check and the
            // call cannot cause a null invocation.
            var handler = Changed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        #endregion
    }
}
