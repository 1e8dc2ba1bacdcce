/*
 * Exposes each member of a flags enum as a bindable boolean. EnumFlags calls the getter to learn
 * the enum type and creates one EnumFlag per defined member, named through the type's
 * TypeConverter. Each EnumFlag reads its bit with HasFlag and writes by OR-ing the bit into, or
 * masking it out of, the current value and passing the result to the setter. Nothing is cached, so
 * every read and write goes back through the owner's getter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Welnovel.Account.Helpers;

namespace Welnovel.Account.Manager.Helpers
{
  public class EnumFlag : NotifyPropertyChanged
  {
    private readonly Enum _value;
    private readonly string _name;
    private readonly Func<bool> _getter;
    private readonly Action<bool> _setter;

    public Enum Value
    {
      get { return _value; }
    }

    public string Name
    {
      get { return _name; }
    }

    public bool Flag
    {
      get { return _getter(); }
      set
      {
        _setter(value);
        RaisePropertyChanged(@"Flag");
      }
    }

    public EnumFlag(Enum value, string name, Func<bool> getter, Action<bool> setter)
    {
      _value = value;
      _name = name;
      _getter = getter;
      _setter = setter;
    }
  }

  public class EnumFlags : IEnumerable<EnumFlag>
  {
    private readonly ReadOnlyCollection<EnumFlag> _items;

    public IEnumerator<EnumFlag> GetEnumerator()
    {
      return _items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public EnumFlags(Func<Enum> getter, Action<Enum> setter)
    {
      // The getter must return a non-null enum here, since its runtime type picks the members.
      var values = Enum.GetValues(getter().GetType());
      var items = new EnumFlag[values.Length];
      var cvt = TypeDescriptor.GetConverter(getter());
      for (var i = 0; i < values.Length; i++)
      {
        var value = (Enum) values.GetValue(i);
        // Example: current 0b0101 and member 0b0010, set true gives 0b0101 | 0b0010 = 0b0111; set
        // false on 0b0111 gives 0b0111 & ~0b0010 = 0b0101. A zero-valued member always reads true,
        // because HasFlag(0) is true.
        items[i] = new EnumFlag(value, cvt.ConvertToString(value), () => getter().HasFlag(value), v => setter((Enum) Enum.ToObject(value.GetType(), v
            ? Convert.ToUInt64(getter()) | Convert.ToUInt64(value)
            : Convert.ToUInt64(getter()) & ~Convert.ToUInt64(value))));
      }

      _items = new ReadOnlyCollection<EnumFlag>(items);
    }
  }
}
