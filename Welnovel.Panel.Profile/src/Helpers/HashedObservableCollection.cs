using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Welnovel.Panel.Profile.Helpers
{
	/// <summary>
	/// An observable list paired with a key-to-item dictionary, so items can be found, replaced and
	/// removed by key while list bindings still get change notifications.
	/// </summary>
	public class HashedObservableCollection<TKey , TValue> : ObservableCollection<TValue>
	{
		/// <summary>
		/// Factory called with this collection and a key to create an item when the key has no
		/// entry yet.
		/// </summary>
		private readonly Func<HashedObservableCollection<TKey , TValue> , TKey , TValue> _getItem; 
		private readonly Dictionary<TKey , TValue> _dictionary = new Dictionary<TKey , TValue>();

		public HashedObservableCollection(Func<HashedObservableCollection<TKey , TValue> , TKey , TValue> getItem)
		{
			_getItem = getItem;
		}

		/// <summary>
		/// These overloads pass through to the base list so the keyed members can add and remove
		/// items.
		/// </summary>
		private new void Add(TValue item)
		{
			base.Add(item);
		}

		private new void Remove(TValue item)
		{
			base.Remove(item);
		}

		public TValue this[TKey key]
		{
			get
			{
				TValue value;
				if(!_dictionary.TryGetValue(key , out value))
				{
					// A value created here is stored in the dictionary only; it is not appended to
					// the observable list.
					value = _getItem(this , key);
					_dictionary[key] = value;
				}
				return value;
			}
			set
			{
				TValue oldValue;
				if(_dictionary.TryGetValue(key , out oldValue))
				{
					// An existing key has its old item replaced in place at the same list
					// position; if that item is no longer in the list, the new one is appended.
					var index = IndexOf(oldValue);
					if(index >= 0) base[index] = value;
					else Add(value);
				}
				else Add(value);
				_dictionary[key] = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			}
		}

		public void Add(TKey key , TValue value)
		{
			// Adding under a key that already exists overwrites the dictionary entry but appends
			// the new value, leaving the earlier value in the list.
			_dictionary[key] = value;
			Add(value);
		}

		public void RemoveAt(TKey key)
		{
			TValue value;
			// Removes the first list item equal to the stored value; a key that is not present
			// changes nothing.
			if(_dictionary.TryGetValue(key , out value)) Remove(value);
			_dictionary.Remove(key);
		}

		public void Refresh()
		{
			// A Reset notification makes bound views reread the whole list.
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
		}
	}
}
