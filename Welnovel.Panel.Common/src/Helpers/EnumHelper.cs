using System;
using System.Diagnostics.Contracts;

namespace Welnovel.Panel.Common.Helpers
{
  public static class EnumHelper
  {
    /// <summary>
    /// The value and the flag are converted to the enum's underlying integer type and combined with
    /// dynamic bit operations.
    /// </summary>
    public static T SetFlag<T>(this Enum value, T flag, bool set)
    {
      Type underlyingType = Enum.GetUnderlyingType(value.GetType());

      // note: AsInt mean: math int (signed or unsigned). non math int will throw InvalidCastException
      dynamic valueAsInt = Convert.ChangeType(value, underlyingType);
      dynamic flagAsInt = Convert.ChangeType(flag, underlyingType);

      if (set)
        valueAsInt |= flagAsInt;
      else
        valueAsInt &= ~flagAsInt;

      // The combined value is cast back to T. T is expected to be the same enum type as the value.
      return (T)valueAsInt;
    }
  }
}
