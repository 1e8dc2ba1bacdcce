/*
 * Node for a property holding a sequence of model Items. Initialize, run from the base
 * constructor, wraps each element through WrapperFactory and indexes the wrappers by Path, and
 * ChromatogramWrapper's path walk reads them through Properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers
{
  public class EnumerableWrapper : WrapperBase
  {
    private readonly Dictionary<string, WrapperBase> _items = new Dictionary<string, WrapperBase>();

    public EnumerableWrapper(WrapperBase parent, string name, object owner) : base(parent, name, owner)
    {
    }

    protected override void Initialize(object owner)
    {
      // Any other owner type is a hard error; WrapperFactory builds this wrapper only for
      // IEnumerable<Item> values.
      var enumerable = owner as IEnumerable<Welnovel.Chromatogram.Model.Item>;
      if (enumerable == null)
      {
        throw new Exception("It is not IEnumerable<Item>");
      }

      foreach (var item in enumerable)
      {
        var wrapper = WrapperFactory.CreateWrapper(this, item);
        // When elements produce the same Path only the first wrapper is kept; items without an Id
        // all take their type name as path segment, so only the first of each type stays
        // reachable.
        if (!_items.ContainsKey(wrapper.Path))
        {
          _items.Add(wrapper.Path, wrapper);
        }
      }
    }

    public IEnumerable<WrapperBase> Items
    {
      get { return _items.Values; }
    }

    public Dictionary<string, WrapperBase> Properties
    {
      get { return _items; }
    }
  }
}
