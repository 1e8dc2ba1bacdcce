/*
 * Observable collection that keeps an Id-to-item dictionary in step with its list, so items can be
 * found by Id as well as by position. Every overridden insert, set, remove and clear hook updates
 * both under a lock on the dictionary. Ids are expected to be unique: inserting a second item with
 * the same Id replaces the first in the dictionary while both stay in the list.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Common.Helpers
{
  [System.Serializable]
  public class IndexedObservableCollection<TId, TItem> :
    ObservableCollection<TItem>, IIndexedList<TId, TItem>
    where TItem : class, IIdentifiable<TId> 
  {
    protected readonly ConcurrentDictionary<TId, TItem> _items =
      new ConcurrentDictionary<TId, TItem>();

    protected override void ClearItems()
    {
      lock (_items)
      {
        _items.Clear();
        base.ClearItems();
      }
    }

    public IEnumerable<TItem> GetAll()
    {
      lock (_items)
      {
        return _items.Values.ToArray();
      }
    }

    protected override void RemoveItem(int index)
    {
      lock (_items)
      {
        // An out-of-range index is ignored here instead of reaching the base class, which would
        // throw.
        if (Count <= index) return;

        TItem tmp;
        _items.TryRemove(this[index].Id, out tmp);
        base.RemoveItem(index);
      }
    }

    protected override void InsertItem(int index, TItem item)
    {
      lock (_items)
      {
        _items[item.Id] = item;
        // An index past the end is clamped to Count, so the item is appended.
        index = System.Math.Min(index, Count);
        base.InsertItem(index, item);
      }
    }

    protected override void SetItem(int index, TItem item)
    {
      lock (_items)
      {
        TItem tmp;
        // The old Id is removed before the new one is added, so replacing an item with one that
        // has the same Id leaves exactly one entry.
        _items.TryRemove(this[index].Id, out tmp);
        _items[item.Id] = item;
        base.SetItem(index, item);
      }
    }

    public TItem this[TId id]
    {
      get
      {
        TItem result;
        // On the GUI thread the lookup skips the lock; on other threads it waits for any update in
        // progress.
        if (PanelThreadHelper.IsGuiThread())
        {
          return _items.TryGetValue(id, out result) ? result : null;
        }
        else
        {
          lock (_items)
          {
            return _items.TryGetValue(id, out result) ? result : null;
          }
        }
      }
      set
      {
        // An existing item with this Id is removed and the new one appended, so replacing an item
        // moves it to the end. Monitor locks are re-entrant, so the nested locks in Remove and
        // InsertItem do not deadlock.
        lock (_items)
        {
          TItem tmp;
          _items.TryGetValue(id, out tmp);
          if (tmp != null)
            Remove(tmp);

          _items[id] = value;
          InsertItem(Count, value);
        }
      }
    }

    public TItem this[IIdentifiable<TId> item]
    {
      get { return this[item.Id]; }
      set { this[item.Id] = value; }
    }

    public void AddRange(IEnumerable<TItem> items)
    {
      foreach (var item in items)
      {
        lock (_items)
        {
          _items[item.Id] = item;
          // Adding to the inner Items list bypasses InsertItem, so no CollectionChanged or Count
          // notification is raised for these items.
          Items.Add(item);
        }
      }
    }

    /// <summary>
    /// Hides the base Remove to take the lock around it; the base Remove then calls the locked
    /// RemoveItem override.
    /// </summary>
    public new void Remove(TItem item)
    {
      lock (_items)
      {
        base.Remove(item);
      }
    }
  }
}
