/*
 * Formatting helpers. ToReg prints a byte as its register name, and the ToHex overloads print
 * values in upper-case hex with a 0x prefix, zero-padded to two digits per byte of the type.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Periphery.Compilers
{
  public static class ExtenstionMethod
  {
    public static string ToReg(this byte value)
    {
      return ((Reg)value).ToString();
    }

    [Localizable(false)]
    private static string AppendZero(string value, int count)
    {
      var result = value;
      // count arrives in bytes; for example, ushort 0x1F pads to 0x001F and int 255 pads to
      // 0x000000FF.
      count *= 2;
      while (result.Length < count)
        result = '0' + result;
      return result;
    }

    [Localizable(false)]
    private static string ReturnHexRezult(string value, int size)
    {
      return "0x" + AppendZero(value, size).ToUpper();
    }

    public static string ToHex(this byte value)
    {
      return ReturnHexRezult(Convert.ToString(value, 16), 1);
    }

    public static string ToHex(this ushort value)
    {
      return ReturnHexRezult(Convert.ToString(value, 16), 2);
    }

    public static string ToHex(this int value)
    {
      return ReturnHexRezult(Convert.ToString(value, 16), 4);
    }
  }
}
