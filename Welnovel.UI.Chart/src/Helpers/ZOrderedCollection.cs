/*
 * Observable collection that also keeps its items in activation order in _ordered, whose last item
 * is the active one. Collection changes append new items to that order, so the newest item becomes
 * active. The Active setter moves an existing item to the end. Both paths raise change
 * notifications for Active and Ordered.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.UI.Chart.Helpers {
  
  /// <summary>Collection of T items that supports the concept of activation.</summary>
  /// <typeparam name="T">Item type.</typeparam>
  public class ZOrderedCollection<T> : ObservableCollection<T> where T : class {

    internal const string OrderedProp = "Ordered";
    internal const string ActiveProp = "Active";
    internal const string ActiveOnlyProp = "ActiveOnly";

    private bool _activeOnly;

    private readonly List<T> _ordered = new List<T>();

    public IList<T> Ordered {
      get {
        // Returns a copy, or in ActiveOnly mode just the active item or an empty array.
        if (!ActiveOnly) {
          return _ordered.ToArray();
        }
        return Active == null ? new T[0] : new[] {Active}; 
      }
    }

    /// <summary>Get/set active item.</summary>
    public T Active {
      get { return _ordered.LastOrDefault(); }
      set {
        if (value == null || Active == value) {
          return;
        }
        // An item not yet in the collection is added, and OnCollectionChanged then makes it
        // active.
        if (!Contains(value)) {
          Add(value);
          return;
        }
        //order items
        _ordered.Remove(value);
        _ordered.Add(value);
        //propertty changed
        OnPropertyChanged(new PropertyChangedEventArgs(ActiveProp));
        OnPropertyChanged(new PropertyChangedEventArgs(OrderedProp));
      }
    }

    public bool ActiveOnly {
      get { return _activeOnly; }
      set {
        if (ActiveOnly == value) {
          return;
        }
        _activeOnly = value;
        OnPropertyChanged(new PropertyChangedEventArgs(ActiveOnlyProp));
        OnPropertyChanged(new PropertyChangedEventArgs(OrderedProp));
      }
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
      // The base raises CollectionChanged before _ordered is updated, so handlers of that event
      // still see the previous Active and Ordered.
      base.OnCollectionChanged(e);
      var changed = false;
      //old items
      if (e.OldItems != null) {
        // A Move or Replace lists items in both OldItems and NewItems, so a moved item is taken
        // out and appended, which makes it active.
        foreach (T item in e.OldItems) {
          _ordered.Remove(item);
          changed = true;
        }
      }
      //new items
      if (e.NewItems != null) {
        foreach (T item in e.NewItems) {
          _ordered.Add(item);
          changed = true;
        }
      }
      if (e.Action == NotifyCollectionChangedAction.Reset) {
        _ordered.Clear();
        changed = true;
      }
      if (!changed) {
        return;
      }
      OnPropertyChanged(new PropertyChangedEventArgs(ActiveProp));
      OnPropertyChanged(new PropertyChangedEventArgs(OrderedProp));
    }

  }

}
