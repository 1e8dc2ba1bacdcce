/*
 * Chooses the wrapper type for a property descriptor or a collection element. Property descriptors
 * go to CreatePropertyWrapper, Items become ClassWrappers, and string-keyed double pairs become
 * EnumerableItemWrapper<double>; anything else gives null. Leaf wrappers are also registered in
 * PropertyStorage when one is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers
{
  public static class WrapperFactory
  {
    /// <summary>
    /// Shared, settable registry; while it is null no registration happens. Because it is static,
    /// every tree built while it is set registers into the same storage.
    /// </summary>
    public static PropertyStorage PropertyStorage { get; set; }

    public static WrapperBase CreateWrapper(WrapperBase parent, object owner)
    {
      // Descriptors are tried first; the cast yields null for any other owner, so the later cases
      // are reached.
      var result = CreatePropertyWrapper(parent, owner as PropertyDescriptor);
      if (result != null)
      {
        return result;
      }

      result = CreateItemWrapper(parent, owner);
      if (result != null)
      {
        return result;
      }

      result = CreateOtherEnumerableItemWrapper<double>(parent, owner);
      if (result != null)
      {
        return result;
      }

      return null;
    }

    private static ClassWrapper CreateItemWrapper(WrapperBase parent, object owner)
    {
      if (!(owner is Welnovel.Chromatogram.Model.Item))
      {
        return null;
      }

      // Named after the runtime type; ClassWrapper uses "[Id]" instead in the path when the item
      // has an Id.
      var itemWrapper = new ClassWrapper(parent, owner.GetType().Name, owner);

      return itemWrapper;
    }

    private static EnumerableItemWrapper<T> CreateOtherEnumerableItemWrapper<T>(WrapperBase parent, object owner)
    {
      if (!(owner is KeyValuePair<string, T>))
      {
        return null;
      }

      var keyValue = (KeyValuePair<string, T>) owner;
      var wrapper = new EnumerableItemWrapper<T>(parent, keyValue.Key, keyValue.Value);
      if (PropertyStorage != null)
      {
        // Registered under its full Path; a path already present keeps its first wrapper.
        PropertyStorage.Add(wrapper.Path, wrapper);
      }

      return wrapper;
    }

    private static WrapperBase CreatePropertyWrapper(WrapperBase parent, PropertyDescriptor property)
    {
      if (property == null)
      {
        return null;
      }

      // Order matters: Item sequences are checked before double sequences, single Items and
      // IExtras, and only a value matching none of them becomes a leaf. The value is read again
      // for each test.
      var extras = property.GetValue(parent.Owner) as IEnumerable<Item>;
      if (extras != null)
      {
        return new EnumerableWrapper(parent, property.Name, extras);
      }

      var otherEnumerable = property.GetValue(parent.Owner) as IEnumerable<Double>;
      if (otherEnumerable != null)
      {
        return new OtherEnumerableWrapper<Double>(parent, property.Name, otherEnumerable);
      }

      var item = property.GetValue(parent.Owner) as Item;
      if (item != null)
      {
        return new ClassWrapper(parent, property.Name, item);
      }

      var iExtras = property.GetValue(parent.Owner) as IExtras;
      if (iExtras != null)
      {
        return new ClassWrapper(parent, property.Name, iExtras);
      }

      // The leaf wraps the parent's owner because the property is read and written on the object
      // that declares it; the descriptor's name selects the property.
      var wrapper = new PropertyWrapper(parent, property.Name, parent.Owner);
      if (PropertyStorage != null)
      {
        PropertyStorage.Add(wrapper.Path, wrapper);
      }
      return wrapper;
    }
  }
}
