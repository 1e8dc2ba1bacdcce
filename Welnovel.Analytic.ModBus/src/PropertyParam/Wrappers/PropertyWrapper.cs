/*
 * Leaf wrapper that reads and writes one named property of its Owner through a property
 * descriptor. Initialize finds the descriptor by name, ignoring case, and fails if none exists.
 * Value turns enums into integers and ignores writes while IsReadOnly is set, and VisualValue
 * formats the current value for display.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers
{
  public class PropertyWrapper : WrapperBase, IPropertyWrapper
  {
    /// <summary>
    /// Strings longer than this are cut to this many characters plus "...".
    /// </summary>
    private const int MAX_VALUE_LENGTH = 15;
    private PropertyDescriptor _property;

    public PropertyWrapper(WrapperBase parent, string name, object owner) : base(parent, name, owner)
    {
    }

    [XmlIgnore]
    public bool IsReadOnly { get; set; }

    public object Value
    {
      get
      {
        // Read afresh on every access, so the value follows the owner.
        var value = _property.GetValue(Owner);
        if (value == null)
        {
          return null;
        }

        // An enum member whose underlying value is 3 comes back as the integer 3, so numeric
        // ModBus formats receive a number.
        if (value is Enum)
        {
          value = Convert.ToInt32(value);
        }

        return value;
      }
      set
      {
        if (IsReadOnly)
        {
          return;
        }

        _property.SetValue(this.Owner, value);
      }
    }

    public string VisualValue
    {
      get { return GetVisualValue(); }
    }

    protected override void Initialize(object owner)
    {
      var description = TypeDescriptor.GetProvider(owner).GetTypeDescriptor(owner);
      if (description != null)
      {
        // Find is called with ignoreCase true, so a Name differing only in case still matches.
        _property = description.GetProperties().Find(this.Name, true);
      }

      if (_property == null)
      {
        // Construction fails here, so no wrapper exists without its descriptor.
        throw new Exception("Property can not be null");
      }
    }

    /// <summary>
    /// Doubles show three decimals (1.23456 becomes "1.235"), strings over 15 characters are cut to
    /// 15 plus "...", and other types go through their TypeConverter.
    /// </summary>
    protected virtual string GetVisualValue()
    {
      if (Value == null)
      {
        return string.Empty;
      }

      if (Value is double)
      {
        return ((double)Value).ToString("F3");
      }

      if (Value is string)
      {
        if (((string)Value).Length <= MAX_VALUE_LENGTH)
        {
          return Value.ToString();
        }

        return ((string)Value).Substring(0, MAX_VALUE_LENGTH) + "...";
      }

      var converter = TypeDescriptor.GetConverter(Value);
      return converter.ConvertToString(Value);
    }
  }
}
