using System;
using System.IO;
using System.Linq;
using System.Text;


namespace Welnovel.Periphery.Compilers
{
  public static class StreamExtension
  {
    public static int Write(this Stream stream, byte[] value)
    {
      stream.Write(value, 0, value.Length);
      return value.Length;
    }

    public static byte[] Read(this Stream stream, int count)
    {
      var result = new byte[count];
      // Reads until count bytes are read; a short stream leaves trailing zeros in the result.
      var offset = 0;
      while (offset < count)
      {
        var read = stream.Read(result, offset, count - offset);
        if (read <= 0)
          break;
        offset += read;
      }
      return result;
    }


    /// <summary>
    /// Записать short
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteShort(this Stream stream, short value)
    {
      // BitConverter uses the machine's byte order, which is little-endian on usual platforms, so
      // the reader and writer must match.
      return stream.Write(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Прочитать short
    /// </summary>
    /// <returns></returns>
    public static short ReadShort(this Stream stream)
    {
      var bytes = stream.Read(2);
      return BitConverter.ToInt16(bytes, 0);
    }


    /// <summary>
    /// Записать ushort
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteUShort(this Stream stream, ushort value)
    {
      return stream.Write(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Прочитать ushort
    /// </summary>
    /// <returns></returns>
    public static ushort ReadUShort(this Stream stream)
    {
      var bytes = stream.Read(2);
      return BitConverter.ToUInt16(bytes, 0);
    }


    /// <summary>
    /// Записать ulong
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteULong(this Stream stream, ulong value)
    {
      return stream.Write(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Прочитать ulong
    /// </summary>
    /// <returns></returns>
    public static ulong ReadULong(this Stream stream)
    {
      var bytes = stream.Read(8);
      return BitConverter.ToUInt64(bytes, 0);
    }


    /// <summary>
    /// Записать long
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteLong(this Stream stream, long value)
    {
      return stream.Write(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Прочитать long
    /// </summary>
    /// <returns></returns>
    public static long ReadLong(this Stream stream)
    {
      var bytes = stream.Read(8);
      return BitConverter.ToInt64(bytes, 0);
    }


    /// <summary>
    /// Записать uint
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteUInt(this Stream stream, uint value)
    {
      return stream.Write(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Прочитать uint
    /// </summary>
    /// <returns></returns>
    public static uint ReadUInt(this Stream stream)
    {
      var bytes = stream.Read(4);
      return BitConverter.ToUInt32(bytes, 0);
    }


    /// <summary>
    /// Записать int
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteInt(this Stream stream, int value)
    {
      return stream.Write(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Прочитать int
    /// </summary>
    /// <returns></returns>
    public static int ReadInt(this Stream stream)
    {
      var bytes = stream.Read(4);
      return BitConverter.ToInt32(bytes, 0);
    }

    /// <summary>
    /// Записать int
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteCount(this Stream stream, int value)
    {
      // Writes the value and then a check word, which is the value XORed with the stream position
      // after the value. The pair is 8 bytes.
      return stream.WriteInt(value) +
             stream.WriteInt(value ^ (int)stream.Position);
    }

    /// <summary>
    /// Прочитать int
    /// </summary>
    /// <returns></returns>
    public static int ReadCount(this Stream stream)
    {
      // The position is taken after the value, matching WriteCount. This only works if the stream
      // has the same offsets as when it was written.
      var value = stream.ReadInt();
      var pos = (int)stream.Position;
      var check = stream.ReadInt();
      if ((value ^ pos) != check)
        throw new Exception("Ошибка чтения данных из потока, возможно данные повреждены");

      return value;
    }


    /// <summary>
    /// Записать int
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteInt(this Stream stream, int? value)
    {
      // int.MinValue+1 stands for null, so that value itself cannot be stored.
      return stream.WriteInt(value ?? -2147483647);
    }

    /// <summary>
    /// Прочитать int
    /// </summary>
    /// <returns></returns>
    public static int? ReadIntQ(this Stream stream)
    {
      var bytes = stream.Read(4);
      var data = BitConverter.ToInt32(bytes, 0);
      return data != -2147483647 ? (int?)data : null;
    }

    /// <summary>
    /// Записать double
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteDouble(this Stream stream, double value)
    {
      return stream.Write(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Прочитать double
    /// </summary>
    /// <returns></returns>
    public static double ReadDouble(this Stream stream)
    {
      var bytes = stream.Read(8);
      return BitConverter.ToDouble(bytes, 0);
    }

    public static DateTime ReadDateTime(this Stream stream)
    {
      // Reads an OLE Automation date stored as a double. An invalid value throws.
      return DateTime.FromOADate(stream.ReadDouble());
    }


    /// <summary>
    /// Записать double
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteDouble(this Stream stream, double? value)
    {
      // NaN stands for null, so a real NaN reads back as null.
      return stream.WriteDouble(value ?? Double.NaN);
    }

    /// <summary>
    /// Прочитать double
    /// </summary>
    /// <returns></returns>
    public static double? ReadDoubleQ(this Stream stream)
    {
      var bytes = stream.Read(8);
      var data = BitConverter.ToDouble(bytes, 0);
      return Double.IsNaN(data) ? null : (double?)data;
    }


    /// <summary>
    /// Записать sbyte
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteSByte(this Stream stream, sbyte value)
    {
      return stream.Write(new[] { (byte)value });
    }

    /// <summary>
    /// Прочитать sbyte
    /// </summary>
    /// <returns></returns>
    public static sbyte ReadSByte(this Stream stream)
    {
      // ReadByte returns -1 at the end of the stream, which becomes -1 as sbyte and 255 as byte.
      return (sbyte)stream.ReadByte();
    }


    /// <summary>
    /// Записать byte
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteUByte(this Stream stream, byte value)
    {
      return stream.Write(new[] { value });
    }

    /// <summary>
    /// Прочитать byte
    /// </summary>
    /// <returns></returns>
    public static byte ReadUByte(this Stream stream)
    {
      return (byte)stream.ReadByte();
    }


    /// <summary>
    /// Записать boolean
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteBool(this Stream stream, bool value)
    {
      return stream.Write(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Прочитать boolean
    /// </summary>
    /// <returns></returns>
    public static bool ReadBool(this Stream stream)
    {
      var bytes = stream.Read(1);
      return BitConverter.ToBoolean(bytes, 0);
    }


    /// <summary>
    /// Записать char
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteChar(this Stream stream, char value)
    {
      // UTF-16 code unit, two bytes per char.
      return stream.Write(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Прочитать char
    /// </summary>
    /// <returns></returns>
    public static char ReadChar(this Stream stream)
    {
      var bytes = stream.Read(2);
      return BitConverter.ToChar(bytes, 0);
    }


    /// <summary>
    /// Записать string
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <param name="compressed"></param>
    /// <returns></returns>
    public static int WriteString(this Stream stream, string value, bool compressed = false)
    {
      // Null and empty both write length 0 and read back as an empty string. Uncompressed strings
      // use the checked count.
      if (!String.IsNullOrEmpty(value))
        return (compressed ? stream.WriteInt(value.Length) : stream.WriteCount(value.Length)) +
               value.Sum(chr => stream.WriteChar(chr));

      return compressed ? stream.WriteInt(0) : stream.WriteCount(0);
    }

    /// <summary>
    /// Прочитать string
    /// </summary>
    /// <returns></returns>
    public static string ReadString(this Stream stream, bool compressed = false)
    {
      var size = compressed ? stream.ReadInt() : stream.ReadCount();
      string result = null;

      // Only the uncompressed form is checked against the remaining length, and a failed check
      // returns null.
      if (!(!compressed && (size < 0 || size > stream.Length - stream.Position)))
      {
        var builder = new StringBuilder();

        for (var i = 0; i < size; i++)
          builder.Append(stream.ReadChar());
        result = builder.ToString();
      }
      return result;
    }


    /// <summary>
    /// Записать boolean
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteBool(this Stream stream, bool? value)
    {
      // Stored as one byte: 1 for true, 0 for false, -1 for null.
      return stream.WriteSByte(value.HasValue ? (sbyte)(value.Value ? 1 : 0) : (sbyte)-1);
    }

    /// <summary>
    /// Прочитать boolean
    /// </summary>
    /// <returns></returns>
    public static bool? ReadBoolQ(this Stream stream)
    {
      var result = stream.ReadSByte();
      // Any byte other than 0 or -1 reads back as true.
      return result != -1 ? result != 0 : (bool?)null;
    }


    /// <summary>
    /// Записать Float
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int WriteFloat(this Stream stream, float value)
    {
      return stream.Write(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Прочитать Float
    /// </summary>
    /// <returns></returns>
    public static float ReadFloat(this Stream stream)
    {
      var bytes = stream.Read(4);
      return BitConverter.ToSingle(bytes, 0);
    }
  }
}
