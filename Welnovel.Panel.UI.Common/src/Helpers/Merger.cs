/*
 * Keeps a list of same-shaped objects in step by copying edits made on the list's last item onto
 * the other items. The constructor uses reflection to flatten every item into property wrappers
 * keyed by a dotted path with list indexes, then groups the wrappers that share a path across
 * items. After StartWatching subscribes to the tracker on the edited item, each reported property
 * change is copied to its whole path group. Collection adds, removes and resets are replayed on
 * the matching lists of the other items, and then Changed fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Welnovel.Panel.UI.Common.Helpers
{
	public class Merger<T> : IDisposable
	{
		private readonly IList<T> _source;
		private readonly T _editingObject;
		private readonly ChangeTracker _tracker;
		private List<PropertyWrapper> _flatProps;
		private IList<IGrouping<string, PropertyWrapper>> _groupedProps;
		private readonly object _sync = new object();

		public Merger(IList<T> source)
		{
			_source = source;

			if (source.Count == 0)
				return;

			// The last item is the one being edited. With a single item it is still exposed, but
			// no tracker is created, so StartWatching and StopWatching return at once.
			_editingObject = source[source.Count - 1];

			if (_source.Count < 2)
				return;

			Recompose();

			_tracker = new ChangeTracker(_editingObject, null, 50);
		}

		private void Recompose()
		{
			// Each item is its own root, and paths start with its runtime type name, so items of
			// one type yield matching paths such as Device.Name or Device.Ports[0].Name.
			_flatProps = _source.SelectMany(s => GetProperties(s, s)).ToList();
			RecomposeGroups();
		}

		private void RecomposeGroups()
		{
			_groupedProps = _flatProps.GroupBy(p => p.Path).ToList();
		}

		public void StartWatching()
		{
			if (_tracker == null)
				return;

			lock (_sync)
				_tracker.Changed += EditingObjectChaged;
		}

		public void StopWatching()
		{
			if (_tracker == null)
				return;

			lock (_sync)
				_tracker.Changed -= EditingObjectChaged;
		}

		public T EditingObject
		{
			get { return _editingObject; }
		}

		private void EditingObjectChaged(object sender, EventArgs e, string path)
		{
			lock (_sync)
			{
				var args = e as System.ComponentModel.PropertyChangedEventArgs;
				if (args != null && args.PropertyName != null)
				{
					// Matches the owner's property whose last path segment equals the changed name.
					var prop = _flatProps.FirstOrDefault(p => p.PropertyOwner == sender && p.Path.EndsWith("." + args.PropertyName));
					if (prop == null)
						return;

					// Every wrapper at that path, including the source one, receives the new
					// value, so all items converge. If no wrapper matches, the method returns
					// before Changed is raised.
					var groupedProps = _groupedProps.FirstOrDefault(gp => gp.Key == prop.Path);
					if (groupedProps == null)
						return;

					foreach (var gprop in groupedProps)
						gprop.Value = prop.Value;
				}

				var nce = e as System.Collections.Specialized.NotifyCollectionChangedEventArgs;
				if (nce != null)
				{
					var propOwner = _flatProps.FirstOrDefault(p => p.PropertyOwner == sender);
					if (propOwner != null)
					{
						// A list reached through a property is recorded twice at the same path:
						// once owned by the parent object and once owned by the list itself. The
						// OfType filter drops the parent-owned entries and keeps the same-path
						// lists of the other items.
						var al = _flatProps
							.Where(p => p.Path == propOwner.Path && p.PropertyOwner != propOwner.PropertyOwner)
							.Select(p => p.PropertyOwner)
							.OfType<IList>()
							.ToArray();

						switch (nce.Action)
						{
							case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
								break;
							case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
								break;
							case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
								foreach (var newItem in nce.NewItems)
								{
									// The new item's index path is taken as the list's last
									// position, Count - 1. Each other list receives its own deep
									// clone, so no instance is shared between items.
									AddItem(newItem, (IList)propOwner.PropertyOwner, propOwner.Path + string.Format("[{0}]", ((IList)propOwner.PropertyOwner).Count -1));

									foreach (var l in al)
									{
										var clone = newItem.DeepClone();

										l.Add(clone);

										AddItem(clone, l, propOwner.Path + string.Format("[{0}]", l.Count - 1));
									}
								}
								break;
							case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
								// Removal reuses the edited list's starting index on each peer
								// list. The Replace and Move cases change nothing.
								foreach (var l in al)
									l.RemoveAt(nce.OldStartingIndex);
								break;
							case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
								foreach (var l in al)
									l.Clear();

								Recompose();
								break;
							default:
								throw new ArgumentOutOfRangeException();
						}
					}
				}

				RaiseChanged();
			}
		}

		private void AddItem(object newItem, IList ownerObject, string path)
		{
			lock (_sync)
			{
				var props = GetProperties(newItem, ownerObject, path);

				_flatProps.AddRange(props);

				foreach (var prop in props)
				{
					var gr = _groupedProps.FirstOrDefault(g => g.Key == prop.Path);
					var ind = _groupedProps.IndexOf(gr);

					// Groupings are immutable, so the group is copied, extended and regrouped into
					// a single grouping. That grouping replaces the old one in place, or is
					// appended when the path is new.
					var l = gr == null ? new List<PropertyWrapper>() : gr.ToList();
					l.Add(prop);

					var gg = l.GroupBy(p => p.Path).FirstOrDefault();
					if (ind > -1)
						_groupedProps[ind] = gg;
					else
						_groupedProps.Add(gg);
				}
			}
		}

		private static IList<PropertyWrapper> GetProperties(object source, object root, string initPath = null, IList<PropertyWrapper> props = null, PropertyInfo parentPropertyInfo = null)
		{
			if (props == null)
				props = new List<PropertyWrapper>();

			if (source == null)
				return props;

			if (string.IsNullOrEmpty(initPath))
				initPath = source.GetType().Name;

			var propsOnly = source as IList;
			if (propsOnly != null)
			{
				var index = 0;

				foreach (var p in propsOnly)
					GetProperties(p, root, initPath + string.Format("[{0}]", index++), props, null);
				
				if (parentPropertyInfo != null)
					props.Add(new PropertyWrapper { Path = string.Format("{0}", initPath), PropertyOwner = source, PropertyInfo = parentPropertyInfo, RootObject = root });

				return props;
			}

			// A getter that throws ends the scan of this object's remaining properties, but the
			// wrappers already gathered are kept.
			try
			{
				foreach (var prop in source
					.GetType()
					.GetProperties()
					.Where(p => p.CanRead && (p.CanWrite || p.PropertyType.GetInterfaces().Any(i => i == typeof(IList)))))
				{
					var value = prop.GetValue(source, null);

					props.Add(new PropertyWrapper { Path = string.Format("{0}.{1}", initPath, prop.Name), PropertyOwner = source, PropertyInfo = prop, RootObject = root });

					GetProperties(value, root, string.Format("{0}.{1}", initPath, prop.Name), props, prop);
				}
			}
			catch
			{
				//нельзя получить не нулл значение не чтении
			}

			return props;
		}

		public event EventHandler Changed;

		protected virtual void RaiseChanged()
		{
			var handler = Changed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		public void Dispose()
		{
			// Clears the caller's source list itself before detaching from the tracker.
			_source.Clear();
			StopWatching();
		}
	}
}
