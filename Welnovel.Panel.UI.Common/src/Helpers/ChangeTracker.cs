/*
 * Watches an object graph for edits. The constructor walks the root and its browsable properties
 * and enumerable items, subscribing to PropertyChanged and CollectionChanged on each object that
 * matches a tracked type. Any change sets IsDirty, walks the changed value or added items so new
 * children get subscribed, unsubscribes removed items, and raises Changed with the dotted path
 * that a walk recorded in _paths. Dispose walks from the root again to unsubscribe. GetValue and
 * SetValue resolve such dotted paths by reflection.
 */
namespace Welnovel.Panel.UI.Common.Helpers
{
  using System;
  using System.Collections;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Linq;
  using System.Reflection;

  [Serializable]
  public class ChangeTracker : NotifyPropertyChanged, IDisposable
  {
    private const string PathDelimiter = ".";
    internal const string IsDirtyProp = "IsDirty";
    private bool _isDirty;
    private readonly Type[] _types;
    private readonly object _obj;
    private readonly int _maxRecursion;
    /// <summary>
    /// The change handlers index this directly, so a sender must have been recorded by an earlier
    /// walk; keys use the objects' own equality.
    /// </summary>
    private readonly ConcurrentDictionary<object, string> _paths = new ConcurrentDictionary<object, string>();

    /// <summary>
    /// Identity comparison keeps the visited set unaffected by overridden Equals or GetHashCode, so
    /// distinct but equal objects are separate nodes.
    /// </summary>
    private sealed class ReferenceComparer : IEqualityComparer<object>
    {
      public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
      public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
    }

    public string Id = Guid.NewGuid().ToString();
    [field: NonSerialized]
    public event Action<object, EventArgs, string> Changed;

    public bool IsDirty
    {
      get { return _isDirty; }
      set { SetProperty(ref _isDirty, value, IsDirtyProp); }
    }

    public ChangeTracker(object obj, Type[] types = null, int maxRecursion = 50)
    {
      // By default this matches objects that raise property or collection notifications, and
      // sequences of such objects.
      _types = types ?? new[]
        {
          typeof(INotifyPropertyChanged),
          typeof(INotifyCollectionChanged),
          typeof(IEnumerable<INotifyPropertyChanged>),
          typeof(IEnumerable<INotifyCollectionChanged>),
        };
      _obj = obj;
      _maxRecursion = maxRecursion;
      Enumerate(obj, Subscribe);
    }

    /// <summary>
    /// IsDirty is set even for ignored non-browsable properties. A null or unknown property name
    /// re-walks the sender at its own path. Otherwise the new value is walked with a fresh visited
    /// set and depth 0. For example, a sender recorded at ".Order" changing "Customer" walks the
    /// value at ".Order.Customer", and Changed reports ".Order.Customer".
    /// </summary>
    private void OnPropertyChanged(object item, PropertyChangedEventArgs e)
    {
      this.IsDirty = true;
      var property = TypeDescriptor.GetProperties(item)[e.PropertyName ?? string.Empty];
      if (property != null && !property.IsBrowsable && property.Name != "Method")
      {
        return;
      }
      string itemPath = _paths[item];
      Enumerate(property == null ? item : property.GetValue(item), Subscribe, 0,
        property == null ? itemPath : itemPath + PathDelimiter + property.Name);
      if (this.Changed != null)
      {
        this.Changed(item, e, itemPath + PathDelimiter + e.PropertyName);
      }
    }

    /// <summary>
    /// Removed and added items are walked with an empty path, so they and their children are
    /// recorded at "" rather than under the collection; Changed gets the collection's own path.
    /// </summary>
    private void OnCollectionChanged(object collection, NotifyCollectionChangedEventArgs e)
    {
      this.IsDirty = true;
      if (e.OldItems != null)
      {
        foreach (var i in e.OldItems)
        {
          Enumerate(i, Unsubscribe);
        }
      }
      if (e.NewItems != null)
      {
        foreach (var i in e.NewItems)
        {
          Enumerate(i, Subscribe);
        }
      }
      if (this.Changed != null)
      {
        this.Changed(collection, e, _paths[collection]);
      }
    }

    /// <summary>
    /// Depth-first walk that returns func's result, or true for an object already visited.
    /// Properties are descended only when func returns true, while enumerable items are always
    /// walked. For example, a List of notifying items matches the default types but Subscribe
    /// returns false for it, so its items are subscribed but the list's own properties are not
    /// walked.
    /// </summary>
    protected bool Enumerate(object obj, Func<object, bool> func, int recursion = 0, string propertyPath = "",
      HashSet<object> visited = null)
    {
      if (obj != null)
      {
        // Stored before the depth and type checks, so untracked values also get a path; a later
        // walk overwrites it.
        _paths[obj] = propertyPath;
      }
      if (obj == null)
      {
        return false;
      }
      // The root counts as depth 1, so with the default of 50, objects deeper than 50 levels are
      // skipped. Objects already reached in this walk are skipped, so reference cycles are walked once.
      if (++recursion > _maxRecursion)
      {
        return false;
      }
      if (!_types.Any(type => type.IsInstanceOfType(obj)))
      {
        return false;
      }
      visited = visited ?? new HashSet<object>(new ReferenceComparer());
      if (!visited.Add(obj))
      {
        return true;
      }
      bool breakChildren = func(obj);
      var enumerableObject = obj as IEnumerable;
      if (enumerableObject != null)
      {
        foreach (object item in enumerableObject)
        {
          // Items are walked at path "", and the loop stops at the first item that returns false,
          // such as a null or untracked item.
          if (item != obj && !Enumerate(item, func, recursion, "", visited))
          {
            break;
          }
        }
      }
      if (breakChildren)
      {
        // Getter exceptions are swallowed so that one failing property doesn't abort the walk.
        foreach (PropertyDescriptor e in TypeDescriptor.GetProperties(obj))
        {
          if (!e.IsBrowsable && e.Name != "Method")
          {
            continue;
          }
          try
          {
            var value = e.GetValue(obj);
            if (value != obj)
            {
              Enumerate(value, func, recursion, propertyPath + PathDelimiter + e.Name, visited);
            }
          }
          catch
          {
          }
        }
      }
      return breakChildren;
    }

    /// <summary>
    /// Removing before adding leaves exactly one handler when the same object is walked again, as
    /// each change handler does. Returns true only for notifying objects, which lets Enumerate
    /// descend into their properties.
    /// </summary>
    protected bool Subscribe(object obj)
    {
      if (obj == null)
      {
        return false;
      }
      bool result = false;
      var notifyPropertyChanged = obj as INotifyPropertyChanged;
      if (notifyPropertyChanged != null)
      {
        notifyPropertyChanged.PropertyChanged -= OnPropertyChanged;
        notifyPropertyChanged.PropertyChanged += OnPropertyChanged;
        result = true;
      }
      var notifyCollectionChanged = obj as INotifyCollectionChanged;
      if (notifyCollectionChanged != null)
      {
        notifyCollectionChanged.CollectionChanged -= OnCollectionChanged;
        notifyCollectionChanged.CollectionChanged += OnCollectionChanged;
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Returns true for any non-null object, so unsubscribe walks descend through the properties of
    /// non-notifying objects too.
    /// </summary>
    protected bool Unsubscribe(object obj)
    {
      if (obj == null)
      {
        return false;
      }
      var notifyPropertyChanged = obj as INotifyPropertyChanged;
      if (notifyPropertyChanged != null)
      {
        notifyPropertyChanged.PropertyChanged -= OnPropertyChanged;
      }
      var notifyCollectionChanged = obj as INotifyCollectionChanged;
      if (notifyCollectionChanged != null)
      {
        notifyCollectionChanged.CollectionChanged -= OnCollectionChanged;
      }
      return true;
    }

    /// <summary>
    /// Resolves one public property per segment by recursion; empty segments are dropped, so
    /// recorded paths like ".Order.Customer" work. Returns src for an empty path, and null when a
    /// segment names no property or an intermediate value is null.
    /// </summary>
    public static object GetValue(object src, string path)
    {
      if (string.IsNullOrEmpty(path))
      {
        return src;
      }
      var split = path.Split(new[] { PathDelimiter }, StringSplitOptions.RemoveEmptyEntries);
      if (split.Length == 0)
      {
        return src;
      }
      string name = split.FirstOrDefault();
      if (string.IsNullOrEmpty(name))
      {
        return null;
      }
      PropertyInfo property = src == null ? null : src.GetType().GetProperty(name);
      if (property == null)
      {
        return null;
      }
      return GetValue(property.GetValue(src, null), string.Join(PathDelimiter, split.Skip(1).ToArray()));
    }

    /// <summary>
    /// Walks all but the last segment as GetValue does and sets the last one only if it is
    /// writable. The target and every intermediate value must be non-null, since GetType is called
    /// on each.
    /// </summary>
    public static void SetValue(object target, string path, object value)
    {
      if (string.IsNullOrEmpty(path))
      {
        return;
      }
      var split = path.Split(new[] { PathDelimiter }, StringSplitOptions.RemoveEmptyEntries);
      string name = split.FirstOrDefault();
      if (string.IsNullOrEmpty(name))
      {
        return;
      }
      PropertyInfo property = target.GetType().GetProperty(name);
      if (property == null)
      {
        return;
      }
      if (split.Length > 1)
      {
        SetValue(property.GetValue(target, null), string.Join(PathDelimiter, split.Skip(1).ToArray()), value);
        return;
      }
      if (!property.CanWrite)
      {
        return;
      }
      property.SetValue(target, value, null);
    }

    /// <summary>
    /// Unsubscribes every tracked object reachable from the root at the time of the call.
    /// </summary>
    public void Dispose()
    {
      this.IsDisposed = true;
      Enumerate(_obj, Unsubscribe);
    }

    private bool IsDisposed { get; set; }
  }
}
