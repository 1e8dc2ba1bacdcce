/*
 * Marks an object graph dirty when anything in it changes. The constructor walks the graph through
 * Enumerate, and Subscribe attaches handlers to each reachable object that raises property or
 * collection notifications. When one fires, IsDirty becomes true. Newly reachable objects are then
 * subscribed and removed collection items unsubscribed. Changed is re-raised with the original
 * sender and arguments. Only the IsDirty setter clears the flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Panel.Scheduler.Log.Helpers
{
	[Serializable]
	public class ChangeTracker : NotifyPropertyChanged
	{
		internal const string IsDirtyProp = "IsDirty";

		private bool _isDirty;
		private readonly Type[] _types;
		private readonly int _maxRecursion;

		/// <summary>
		/// Compares by identity, so the visited set keeps objects apart even when their type
		/// overrides Equals or GetHashCode.
		/// </summary>
		private sealed class ReferenceComparer : IEqualityComparer<object>
		{
			public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
			public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
		}

		/// <summary>
		/// Not serialized, so subscribers are not carried along when the tracker is serialized.
		/// </summary>
		[field: NonSerialized]
		public event EventHandler Changed;

		public bool IsDirty
		{
			get { return _isDirty; }
			set { SetProperty(ref _isDirty, value, IsDirtyProp); }
		}

		/// <summary>
		/// A change to a non-browsable property is ignored entirely. Otherwise the new property
		/// value is walked so that objects just assigned get subscribed. With a null or unknown
		/// name no descriptor is found and the sender itself is walked again, which Subscribe
		/// tolerates because it detaches before attaching.
		/// </summary>
		private void OnPropertyChanged(object item, PropertyChangedEventArgs e)
		{
			var property = TypeDescriptor.GetProperties(item)[e.PropertyName ?? string.Empty];

			//Also check if the event is from a non browsble property.
			if (property != null && !property.IsBrowsable)
				return;

			IsDirty = true;

			Enumerate(property == null ? item : property.GetValue(item), Subscribe);

			if (Changed != null)
				Changed(item, e);
		}

		private void OnCollectionChanged(object collection, NotifyCollectionChangedEventArgs e)
		{
			IsDirty = true;

			if (e.OldItems != null)
				foreach (var item in e.OldItems)
					Enumerate(item, Unsubscribe);

			if (e.NewItems != null)
				foreach (var item in e.NewItems)
					Enumerate(item, Subscribe);

			if (Changed != null)
				Changed(collection, e);
		}

		/// <summary>
		/// Returns false for null, too-deep or untracked objects, and that also stops a parent
		/// collection from walking its remaining items. Properties are followed only when func
		/// returns true. With Subscribe, only notifying objects have their browsable properties
		/// walked; Unsubscribe always returns true and so walks them all. Depth counts along each
		/// path: with maxRecursion 50 the root is level 1 and level 51 is refused.
		/// </summary>
		protected bool Enumerate(object obj, Func<object, bool> func, int recursion = 0, HashSet<object> visited = null)
		{
			if (obj == null)
				return false;

			// Depth is capped by maxRecursion (default 50); objects already reached in this walk
			// are skipped, so cycles between distinct objects are walked once.
			if (++recursion > _maxRecursion)
				return false;

			// Objects matching none of the tracked types are skipped together with everything
			// below them.
			if (!_types.Any(type => type.IsInstanceOfType(obj)))
				return false;
			visited = visited ?? new HashSet<object>(new ReferenceComparer());
			if (!visited.Add(obj))
				return true;

			var result = func(obj);

			if (obj is IEnumerable)
			{
				foreach (var item in (IEnumerable)obj)
					if (item != obj)
						if (!Enumerate(item, func, recursion, visited))
							break;
			}

			if (result)
				foreach (var prop in TypeDescriptor.GetProperties(obj))
				{
					var property = (PropertyDescriptor)prop;
					if (property.IsBrowsable)
					{
						var value = property.GetValue(obj);

						if (value != obj)
							Enumerate(value, func, recursion, visited);
					}
				}

			return result;
		}

		protected bool Subscribe(object obj)
		{
			if (obj == null)
				return false;

			var result = false;

			var condition = obj as INotifyPropertyChanged;
			if (condition != null)
			{
				// Detaching first keeps one handler per object however often the same object is
				// reached.
				condition.PropertyChanged -= OnPropertyChanged;
				condition.PropertyChanged += OnPropertyChanged;
				result = true;
			}

			var collection = obj as INotifyCollectionChanged;
			if (collection != null)
			{
				collection.CollectionChanged -= OnCollectionChanged;
				collection.CollectionChanged += OnCollectionChanged;
				result = true;
			}

			return result;
		}

		protected bool Unsubscribe(object obj)
		{
			if (obj == null)
				return false;

			var condition = obj as INotifyPropertyChanged;
			if (condition != null)
				condition.PropertyChanged -= OnPropertyChanged;

			var collection = obj as INotifyCollectionChanged;
			if (collection != null)
				collection.CollectionChanged -= OnCollectionChanged;

			return true;
		}

		public ChangeTracker(object obj, Type[] types = null, int maxRecursion = 50)
		{
			// By default only notifying objects and sequences of them are tracked.
			_types = types ??
				new[]
				{
					typeof(INotifyPropertyChanged),
					typeof(INotifyCollectionChanged),
					typeof(IEnumerable<INotifyPropertyChanged>),
					typeof(IEnumerable<INotifyCollectionChanged>)
				};

			_maxRecursion = maxRecursion;

			Enumerate(obj, Subscribe);
		}
	}
}
