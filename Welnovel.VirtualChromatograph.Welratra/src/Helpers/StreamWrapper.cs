/*
 * Lets a model part describe its register layout once, as a sequence of As calls, each with a
 * getter and a setter. ReadWrapper decodes the field at the current position with StreamHelper and
 * passes it to set, and it ignores get. WriteWrapper encodes get() and ignores set. Both sides
 * move the stream by the same width for each field, so reading and writing the same routine stay
 * aligned.
 */
using System;
using System.Globalization;
using System.IO;

namespace Welnovel.VirtualChromatograph.Welratra.Helpers
{
    /// <summary>
    /// Lets one routine both read and write a register image: each As call either loads through set
    /// or stores get() at the current stream position.
    /// </summary>
    public abstract class StreamWrapper
    {
        /// <summary>
        /// The wrapper never disposes this stream. The caller owns it.
        /// </summary>
        protected Stream Stream;

        public abstract void AsString(Func<string> get, Action<string> set, int length);
        public abstract void AsUInt16<T>(Func<T> get, Action<T> set);
        public abstract void AsUInt32<T>(Func<T> get, Action<T> set);
        public abstract void AsFloat32<T>(Func<T> get, Action<T> set, float coeff);
        public abstract void AsFloat16<T>(Func<T> get, Action<T> set, float coeff);
        public abstract void AsBool<T>(Func<T> get, Action<T> set);
        public abstract void AsEnum<T>(Func<T> get, Action<T> set);
        public abstract void AsByte<T>(Func<T> get, Action<T> set);

        protected StreamWrapper(Stream stream)
        {
            Stream = stream;
        }

        /// <summary>
        /// Positions the stream on a register: each register is two bytes, counted from offset.
        /// </summary>
        public void MoveToAddress(ushort address, ushort offset = 0)
        {
            // The position is (address - offset) * 2. For example, address 105 with offset 100
            // moves to byte 10.
            Stream.SetAddress(address, offset);
        }
    }

    public class ReadWrapper : StreamWrapper
    {
        public ReadWrapper(Stream stream) : base(stream) { }
        public override void AsString(Func<string> get, Action<string> set, int length)
        {
            set(Stream.ReadString(length));
        }

        /// <summary>
        /// Convert.ChangeType throws OverflowException when the value does not fit T. For example,
        /// 300 read into a byte fails.
        /// </summary>
        public override void AsUInt16<T>(Func<T> get, Action<T> set)
        {
            set((T)Convert.ChangeType(Stream.ReadUShort(), typeof(T)));
        }

        /// <summary>
        /// Reads 4 bytes in StreamHelper's word-swapped order: 56 78 12 34 gives 0x12345678.
        /// </summary>
        public override void AsUInt32<T>(Func<T> get, Action<T> set)
        {
            set((T)Convert.ChangeType(Stream.ReadUInt32(), typeof(T)));
        }
        /// <summary>
        /// The raw value is divided by coeff: 1234 with coeff 10 gives 123.4 before it is converted
        /// to T.
        /// </summary>
        public override void AsFloat32<T>(Func<T> get, Action<T> set, float coeff)
        {
            set((T)Convert.ChangeType(Stream.ReadFloat32(coeff), typeof(T)));
        }

        public override void AsFloat16<T>(Func<T> get, Action<T> set, float coeff)
        {
            set((T)Convert.ChangeType(Stream.ReadFloat16(coeff), typeof(T)));
        }

        public override void AsBool<T>(Func<T> get, Action<T> set)
        {
            set((T)Convert.ChangeType(Stream.ReadBool(), typeof(T)));
        }

        /// <summary>
        /// The 16-bit value is parsed as a decimal string. A number with no named member still
        /// parses as that value and does not fail.
        /// </summary>
        public override void AsEnum<T>(Func<T> get, Action<T> set)
        {
            set((T)Enum.Parse(typeof(T), Stream.ReadUShort().ToString(CultureInfo.InvariantCulture), true));
        }

        /// <summary>
        /// One byte. At the end of the stream, ReadByte returns -1, which Convert.ChangeType cannot
        /// convert to an unsigned T.
        /// </summary>
        public override void AsByte<T>(Func<T> get, Action<T> set)
        {
            set((T)Convert.ChangeType(Stream.ReadByte(), typeof(T)));
        }
    }

    public class WriteWrapper : StreamWrapper
    {
        public WriteWrapper(Stream stream) : base(stream) { }
        public override void AsString(Func<string> get, Action<string> set, int length)
        {
            Stream.WriteString(length, get());
        }

        public override void AsUInt16<T>(Func<T> get, Action<T> set)
        {
            // A value outside 0..65535 throws OverflowException, before anything is written.
            Stream.WriteUShort(Convert.ToUInt16(get()));
        }

        public override void AsUInt32<T>(Func<T> get, Action<T> set)
        {
            Stream.WriteUInt32(Convert.ToUInt32(get()));
        }

        public override void AsFloat32<T>(Func<T> get, Action<T> set, float coeff)
        {
            // The scaled value is truncated toward zero. With coeff 10, 12.37 is stored as 123.
            Stream.WriteFloat32(Convert.ToSingle(get()), coeff);
        }

        public override void AsFloat16<T>(Func<T> get, Action<T> set, float coeff)
        {
            // The scaled value is rounded to the nearest even number. With coeff 1, 2.5 is stored
            // as 2.
            Stream.WriteFloat16(Convert.ToSingle(get()), coeff);
        }

        public override void AsBool<T>(Func<T> get, Action<T> set)
        {
            Stream.WriteBool(Convert.ToBoolean(get()));
        }

        public override void AsEnum<T>(Func<T> get, Action<T> set)
        {
            // Enums are written as 16-bit numbers, matching the width that AsEnum reads on the
            // read side.
            Stream.WriteUShort(Convert.ToUInt16(get()));
        }

        public override void AsByte<T>(Func<T> get, Action<T> set)
        {
            // Writes a single byte, so the stream moves by half a register, as on the read side.
            Stream.WriteByte(Convert.ToByte(get()));
        }
    }
}
