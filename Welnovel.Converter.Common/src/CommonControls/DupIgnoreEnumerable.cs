/*
 * Projects each source item through the callback, or keeps it unchanged when the callback is null,
 * and keeps only values not already stored, compared with Equals, in first-seen order. If the
 * source raises CollectionChanged, the whole list is rebuilt from the sender and a Reset is
 * raised. Enumeration first yields the initial item, when that delegate is set, then the stored
 * values. The initial item is requested again on every enumeration and is never stored or
 * de-duplicated.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Welnovel.Converter.Common.CommonControls
{
	public delegate object DupIgnoreDelegate(object currentvalue);
	public delegate object DupIgnoreInitialItemDelegate();

	public class DupIgnoreEnumerable : IEnumerable<object>, INotifyCollectionChanged
	{
		private readonly Collection<object> _source = new Collection<object>();
		private readonly DupIgnoreDelegate _callback;
		private readonly DupIgnoreInitialItemDelegate _getInitialItem;

		public DupIgnoreEnumerable(IEnumerable<object> source, DupIgnoreDelegate callback, DupIgnoreInitialItemDelegate getInitialItem)
		{
			_callback = callback;
			_getInitialItem = getInitialItem;

			if (source != null)
			{
				var inc = source as INotifyCollectionChanged;
				if (inc != null)
				{
					inc.CollectionChanged += SourceChanged;
				}
			}
			// Nothing can have subscribed yet at this point, so the Reset raised by this first
			// fill reaches no listener.
			FillSource(source);
		}

		private void FillSource(IEnumerable<object> source)
		{
			_source.Clear();
			if (source == null)
				return;

			foreach (var o in source)
			{
				var val = _callback != null ? _callback(o) : o;
				// Contains scans the whole list, so each fill costs time proportional to items
				// times distinct values.
				if (!_source.Contains(val))
				{
					_source.Add(val);
				}
			}
			InvokeCollectionChanged();
		}

		private void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Rebuilds from scratch on any change action. The cast throws unless the sender itself
			// is an IEnumerable<object>.
			FillSource((IEnumerable<object>)sender);
		}

		#region Implementation of IEnumerable

		public IEnumerator<object> GetEnumerator()
		{
			if (_getInitialItem != null)
			{
				yield return _getInitialItem();
			}

			foreach (var o in _source)
			{
				yield return o;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		#region Implementation of INotifyCollectionChanged

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		private void InvokeCollectionChanged()
		{
			if (CollectionChanged != null)
			{
				CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		#endregion
	}
}
