/*
 * Wraps a named value behind the untyped IEditableItem.Value, sending reads and writes to the
 * given getter and setter or, when either is omitted, to a private backing field.
 */
using System;

namespace Welnovel.Panel.Common.Helpers
{
 public class EditableItem<T> : IEditableItem
 {
  private readonly Func<T> _getter;
  private readonly Action<T> _setter;
  private object _value = default(T);

  public EditableItem(string name, Func<T> getter = null, Action<T> setter = null, string postName = null)
  {
   Name = name;
   _getter = getter ?? (() => (T) _value);
   _setter = setter ?? (obj => _value = obj);
   PostName = postName;
  }

  public string Name { get; private set; }

  public object Value
  {
   get { return _getter(); }
   // A value of the wrong type fails here with InvalidCastException.
   set { _setter((T)value); }
  }

  public string PostName { get; private set; }
 }
}
