/*
 * Node for a property holding a sequence of values that are not Items. Each element is paired with
 * a positional key and passed to WrapperFactory, so the children are named item0, item1 and so on
 * in enumeration order; an owner that is not such a sequence leaves the node empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers
{
  public class OtherEnumerableWrapper<T> : WrapperBase
  {
    private readonly IList<WrapperBase> _items = new List<WrapperBase>();

    public OtherEnumerableWrapper(WrapperBase parent, string name, IEnumerable<T> enumerable) : base(parent, name, enumerable)
    {
    }

    public IEnumerable<WrapperBase> Items
    {
      get { return _items; }
    }

    protected override void Initialize(object owner)
    {
      var enumerable = owner as IEnumerable<T>;
      if (enumerable == null)
      {
        return;
      }

      foreach (var item in enumerable)
      {
        // The key comes from the count of wrappers added so far, so the third element is named
        // item2.
        var wrapper = WrapperFactory.CreateWrapper(this, new KeyValuePair<string, T>("item" + _items.Count().ToString(), item));
        _items.Add(wrapper);
      }
    }
  }
}
