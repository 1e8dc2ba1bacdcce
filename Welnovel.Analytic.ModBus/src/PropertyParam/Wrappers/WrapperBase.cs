/*
 * Common base for nodes in the wrapper tree. Each node keeps its parent, its name and the object
 * it wraps. Path joins the path ids of all ancestors with PropertySplitter and FullVisualName
 * joins their visual names with dots, and both are recomputed on every read. The constructor calls
 * the abstract Initialize last, so subclasses build their children during construction.
 */
using System.ComponentModel;
using Welnovel.ModBus.Slave.Helpers;

namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers
{
  public abstract class WrapperBase : INotifyPropertyChanged
  {
    // Символ, используемый для конкатенации свойств в строковое представление пути
    // (используются для получения доступа)
    public const string PropertySplitter = "\0";

    private readonly WrapperBase _parent;
    private readonly string _name;
    private readonly object _owner;
    private bool _isSelected;

    /// <summary>
    /// Example: a child with id "A" under root "R" gets Path "R\0A".
    /// </summary>
    protected string GetPath()
    {
      var name = GetPathId();
      if (Parent != null)
      {
        return Parent.Path + PropertySplitter + name;
      }

      return name;
    }

    public string FullVisualName
    {
      get
      {
        if (Parent != null)
        {
          return Parent.FullVisualName + "." + VisualName;
        }

        return VisualName;
      }
    }

    public string Name
    {
      get { return _name; }
    }

    public WrapperBase Parent
    {
      get { return _parent; }
    }

    public string Path
    {
      get { return GetPath(); }
    }

    public object Owner
    {
      get { return _owner; }
    }

    public string VisualName
    {
      get { return GetVisualName(); }
    }

    protected virtual string GetVisualName()
    {
      return PropertyDictionary.GetName(Name);
    }

    protected virtual string GetPathId()
    {
      return _name;
    }

    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        _isSelected = value;
        // Raised on every assignment, even when the value is unchanged.
        PropertyExtension.Raise(PropertyChanged, this, "IsSelected");
      }
    }

    protected WrapperBase(WrapperBase parent, string name, object owner)
    {
      _parent = parent;
      _name = name;
      _owner = owner;

      // Initialize runs before any derived constructor body, so it can rely only on field
      // initializers and the arguments stored here.
      Initialize(owner);
    }

    protected abstract void Initialize(object owner);

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
