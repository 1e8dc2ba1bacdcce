/*
 * Wraps a collection that must also raise collection and property change events, passing every
 * ICollection call straight to it and re-raising its events with this wrapper as sender. Each
 * event of the inner collection is forwarded through PanelThreadHelper.Invoke, and an exception
 * thrown by a handler is logged instead of reaching the code that changed the collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Analysing.Helpers
{
	public class SynchronizedObservableCollection<T> : ICollection<T>, INotifyCollectionChanged, INotifyPropertyChanged
	{
		private readonly ICollection<T> _collection;

		public SynchronizedObservableCollection(ICollection<T> collection)
		{
			// Only the two notification interfaces are checked; a collection lacking either throws
			// ArgumentException, and so does a null collection, since both casts yield null.
			if (collection as INotifyCollectionChanged == null || collection as INotifyPropertyChanged == null)
			{
				throw new ArgumentException("Collection must support ICollection, INotifyCollectionChanged and INotifyPropertyChanged interfaces.");
			}
			_collection = collection;
			
			((INotifyCollectionChanged)collection).CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs e)
			{
				PanelThreadHelper.Invoke(delegate
				{
					RaiseCollectionChanged(e);
				});
			};
			((INotifyPropertyChanged)collection).PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
			{
				PanelThreadHelper.Invoke(delegate
				{
					RaisePropertyChanged(e);
				});
			};
		}

		#region ICollection<T> Members

		public void Add(T item)
		{
			_collection.Add(item);
		}

		public void Clear()
		{
			_collection.Clear();
		}

		public bool Contains(T item)
		{
			return _collection.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			_collection.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return _collection.Count; }
		}

		public bool IsReadOnly
		{
			get { return _collection.IsReadOnly; }
		}

		public bool Remove(T item)
		{
			return _collection.Remove(item);
		}

		#endregion

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			return _collection.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			try
			{
				// The handler is copied to a local first, so an unsubscribe between the null check
				// and the call cannot cause a NullReferenceException.
				var changed = CollectionChanged;
				if (changed != null)
					changed(this, e);
			}
			catch (Exception ex)
			{
				// Collection change failures are logged at Info level with the current count, both
				// starting indices and the action.
				EventsLogger.Info(this, "Count = {0}; NewStartingIndex = {1}; OldStartingIndex = {2}; Action = {3}", Count,
				                  e.NewStartingIndex, e.OldStartingIndex, e.Action);
				EventsLogger.Info(this, "{0} \r\n {1}", ex, "{A2E04641-2E14-407E-AB25-2E03B92AB9A6}");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void RaisePropertyChanged(PropertyChangedEventArgs e)
		{
			try
			{
				var changed = PropertyChanged;
				if (changed != null)
					changed(this, e);
			}
			catch (Exception ex)
			{
				EventsLogger.Error(this, ex, "{7fc388e1-53d8-4660-8d47-b6ec19ca576f}");
			}
		}
	}
}
