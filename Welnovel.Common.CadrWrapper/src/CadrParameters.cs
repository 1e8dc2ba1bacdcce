/*
 * Supplies the concrete field codecs used by `CadrParameter<T>`. Each class passes a fixed byte
 * size to the base constructor and implements two methods: `ConvertToValue` reads the field at a
 * given offset, and `ConvertValueToArray` produces the bytes to store. The base `SetValue` then
 * resizes those bytes to `Size` and copies them in at the field's offset. The multi-byte numeric
 * codecs use `BitConverter`, so their byte order follows the machine's endianness.
 */
using System;

namespace Welnovel.Common.CadrWrapper
{
    /// <summary>
    /// Параметр кадра, ANSI-строка фиксированной длины
    /// </summary>
    public class FixedAnsiStringParameter : CadrParameter<string>
    {
        public FixedAnsiStringParameter(Enum id, int size)
            : base(id, size)
        {}
        public FixedAnsiStringParameter(int id, int size)
            : base(id, size) { }

        protected override string ConvertToValue(byte[] ar, int position)
        {
            // Decodes exactly `Size` bytes. Trailing zero padding therefore stays in the string as
            // '\0' characters, and bytes above 0x7F decode as '?'.
            return System.Text.Encoding.ASCII.GetString(ar, position, Size);
        }

        protected override byte[] ConvertValueToArray(string value)
        {
            // Characters outside ASCII are encoded as '?' (0x3F) by the ASCII encoding.
            byte[] res = System.Text.Encoding.ASCII.GetBytes(value);
            int k = res.Length;
            // A longer string is cut to `Size`, so "ABCDE" with `Size` 3 stores "ABC". A shorter
            // one ends zero-padded, so "AB" with `Size` 4 stores 41 42 00 00.
            if (k != Size)
            {
                Array.Resize(ref res, Size);
            }
            while (k < Size)
            {
                res[k] = 0;
                k++;
            }
            return res;
        }
    }

    public class ShortParameter : CadrParameter<short>
    {
        public ShortParameter(Enum id)
            : base(id, 2)
        { }
        public ShortParameter(int id)
            : base(id, 2) { }

        protected override short ConvertToValue(byte[] ar, int position)
        {
            return BitConverter.ToInt16(ar, position);
        }

        protected override byte[] ConvertValueToArray(short value)
        {
            return BitConverter.GetBytes(value);
        }
    }

    public class FloatParameter : CadrParameter<float>
    {
        public FloatParameter(Enum id)
            : base(id, 4)
        { }
        public FloatParameter(int id)
            : base(id, 4) { }

        protected override float ConvertToValue(byte[] ar, int position)
        {
            return BitConverter.ToSingle(ar, position);
        }

        protected override byte[] ConvertValueToArray(float value)
        {
            return BitConverter.GetBytes(value);
        }
    }

    public class ByteEnumParameter<T> : CadrParameter<T>
    {
        public ByteEnumParameter(Enum id)
            : base(id, 1)
        { }
        public ByteEnumParameter(int id)
            : base(id, 1) { }

        protected override T ConvertToValue(byte[] ar, int position)
        {
            // The byte is widened to a boxed int and then unboxed to `T`. This only succeeds when
            // `T` is int or an enum whose underlying type is int.
            return (T) Convert.ChangeType(ar[position], typeof (int));
        }

        protected override byte[] ConvertValueToArray(T value)
        {
            // Unboxing requires the same int-compatible `T`, and the cast keeps only the low 8
            // bits, so 300 is stored as 44.
            return new[] {(byte)(int)(object)value};
        }
    }

    public class ShortEnumParameter<T> : CadrParameter<T>
    {
        public ShortEnumParameter(Enum id)
            : base(id, 2)
        { }
        public ShortEnumParameter(int id)
            : base(id, 2) { }

        protected override T ConvertToValue(byte[] ar, int position)
        {
            // `ToInt16` sign-extends into the int, so bytes FF FF read back as -1 before unboxing
            // to `T`.
            return (T) (object) (int) BitConverter.ToInt16(ar, position);
        }

        protected override byte[] ConvertValueToArray(T value)
        {
            // Only the low 16 bits of the int value are stored.
            return BitConverter.GetBytes((short)(int)(object)value);
        }
    }

    public class ShortDoubleParameter : CadrParameter<double>
    {
        /// <summary>
        /// Scale factor between the stored 16-bit integer and the real value: the stored value
        /// equals the real value times `_mult`.
        /// </summary>
        double _mult = 1;
        public ShortDoubleParameter(int id, double multiplier)
            : base(id, 2)
        {
            _mult = multiplier;
        }
        public ShortDoubleParameter(Enum id, double multiplier)
            : base(id, 2) 
        {
            _mult = multiplier;
        }

        protected override double ConvertToValue(byte[] ar, int position)
        {
            // Divides by the multiplier. With multiplier 10, a stored 235 reads as 23.5.
            return BitConverter.ToInt16(ar, position)/_mult;
        }

        protected override byte[] ConvertValueToArray(double value)
        {
            // Scales and then rounds halves away from zero. With multiplier 10, 1.25 becomes 12.5
            // and is stored as 13, so it reads back as 1.3.
            return BitConverter.GetBytes((short)Math.Round(value * _mult, MidpointRounding.AwayFromZero));
        }
    }

    public class ByteBoolParameter : CadrParameter<bool>
    {
        public ByteBoolParameter(Enum id)
            : base(id, 1)
        { }
        public ByteBoolParameter(int id)
            : base(id, 1) { }

        protected override bool ConvertToValue(byte[] ar, int position)
        {
            // Any nonzero byte reads as true, while writing always emits 0 or 1.
            return ar[position] != 0;
        }

        protected override byte[] ConvertValueToArray(bool value)
        {
            return new[] { (byte)(value ? 1 : 0) };
        }
    }

    public class ByteIntParameter : CadrParameter<int>
    {
        public ByteIntParameter(Enum id)
            : base(id, 1)
        { }
        public ByteIntParameter(int id)
            : base(id, 1) { }

        protected override int ConvertToValue(byte[] ar, int position)
        {
            return ar[position];
        }

        protected override byte[] ConvertValueToArray(int value)
        {
            // Only the low 8 bits are kept, so 257 is stored as 1, and reading returns 0 to 255.
            return new[] { (byte)value };
        }
    }

    public class BytePrameter : CadrParameter<byte>
    {
        public BytePrameter(Enum id)
            : base(id, 1)
        { }
        public BytePrameter(int id)
            : base(id, 1) { }

        protected override byte ConvertToValue(byte[] ar, int position)
        {
            return ar[position];
        }

        protected override byte[] ConvertValueToArray(byte value)
        {
            return new[] { value };
        }
    }

    public class IntParameter : CadrParameter<int>
    {
        public IntParameter(Enum id)
            : base(id, 4)
        { }
        public IntParameter(int id)
            : base(id, 4) { }

        protected override int ConvertToValue(byte[] ar, int position)
        {
            // Reads four bytes starting at `position`; `ConvertToValue` is given the offset
            // directly, so the array must hold at least position + 4 bytes.
            return BitConverter.ToInt32(ar, position); 
        }

        protected override byte[] ConvertValueToArray(int value)
        {
            return BitConverter.GetBytes(value);
        }
    }

    public class UIntParameter : CadrParameter<uint>
    {
        public UIntParameter(Enum id)
            : base(id, 4)
        { }
        public UIntParameter(int id)
            : base(id, 4) { }

        protected override uint ConvertToValue(byte[] ar, int position)
        {
            return BitConverter.ToUInt32(ar, position);
        }

        protected override byte[] ConvertValueToArray(uint value)
        {
            return BitConverter.GetBytes(value);
        }
    }
}
