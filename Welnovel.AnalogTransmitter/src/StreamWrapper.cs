/*
 * Maps typed values onto a stream of two-byte registers by delegating each encoding to
 * StreamHelper. A caller positions the stream with MoveToAddress and then calls the As* methods in
 * field order. Each call reads or writes at the current position and advances it, so the order of
 * calls fixes the register layout. ReadWrapper decodes a value, converts it to T with
 * Convert.ChangeType and hands it to set. WriteWrapper takes get's result, converts it with
 * Convert.To* and encodes it, so the same call sequence gives the same layout in both directions.
 */
namespace Welnovel.AnalogTransmitter
{
    using System;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// One interface for both directions, so a single field map can drive both reading and writing:
    /// a reader calls set and a writer calls get.
    /// </summary>
    public abstract class StreamWrapper
    {
        /// <summary>
        /// Shared position: every As* call starts where the previous one stopped.
        /// </summary>
        protected Stream Stream;

        protected StreamWrapper(Stream stream)
        {
            Stream = stream;
        }

        public void MoveToAddress(ushort address, ushort offset = 0)
        {
            // Address counts registers, so the byte position is (address - offset) * 2. Address
            // 110 with offset 100 gives position 20.
            StreamHelper.SetAddress(Stream, address, offset);
        }

        public abstract void AsString(Func<string> get, Action<string> set, Int32 length);

        public abstract void AsUInt16<T>(Func<T> get, Action<T> set);

        public abstract void AsUInt32<T>(Func<T> get, Action<T> set);

        public abstract void AsFloat32<T>(Func<T> get, Action<T> set, float coeff);

        public abstract void AsFloat16<T>(Func<T> get, Action<T> set, float coeff);

        public abstract void AsBool<T>(Func<T> get, Action<T> set);

        public abstract void AsEnum<T>(Func<T> get, Action<T> set);

        public abstract void AsByte<T>(Func<T> get, Action<T> set);
    }

    public class ReadWrapper : StreamWrapper
    {
        public ReadWrapper(Stream stream)
            : base(stream)
        { }

        public override void AsString(Func<string> get, Action<string> set, int length)
        {
            set(StreamHelper.ReadString(Stream, length));
        }

        /// <summary>
        /// ChangeType throws OverflowException when the decoded number does not fit T. For example,
        /// 300 read into a byte field throws.
        /// </summary>
        public override void AsUInt16<T>(Func<T> get, Action<T> set)
        {
            set((T)Convert.ChangeType(StreamHelper.ReadUShort(Stream), typeof(T)));
        }

        public override void AsUInt32<T>(Func<T> get, Action<T> set)
        {
            set((T)Convert.ChangeType(StreamHelper.ReadUInt32(Stream), typeof(T)));
        }

        public override void AsFloat32<T>(Func<T> get, Action<T> set, float coeff)
        {
            set((T)Convert.ChangeType(StreamHelper.ReadFloat32(Stream, coeff), typeof(T)));
        }

        public override void AsFloat16<T>(Func<T> get, Action<T> set, float coeff)
        {
            set((T)Convert.ChangeType(StreamHelper.ReadFloat16(Stream, coeff), typeof(T)));
        }

        public override void AsBool<T>(Func<T> get, Action<T> set)
        {
            set((T)Convert.ChangeType(StreamHelper.ReadBool(Stream), typeof(T)));
        }

        /// <summary>
        /// Reads a 16-bit number and parses its decimal text as a member of T, so undefined numbers
        /// come back as unnamed enum values.
        /// </summary>
        public override void AsEnum<T>(Func<T> get, Action<T> set)
        {
            set((T)Enum.Parse(typeof(T), StreamHelper.ReadUShort(Stream).ToString(CultureInfo.InvariantCulture), true));
        }

        /// <summary>
        /// ReadByte returns -1 at the end of the stream, and ChangeType to a byte then throws. One
        /// byte is half a register, so a later register read starts at an odd byte.
        /// </summary>
        public override void AsByte<T>(Func<T> get, Action<T> set)
        {
            set((T)Convert.ChangeType(Stream.ReadByte(), typeof(T)));
        }
    }

    public class WriteWrapper : StreamWrapper
    {
        public WriteWrapper(Stream stream)
            : base(stream)
        { }

        public override void AsString(Func<string> get, Action<string> set, int length)
        {
            // Length counts registers, as ReadString reads it; WriteString takes bytes.
            StreamHelper.WriteString(Stream, length*2, get());
        }

        public override void AsUInt16<T>(Func<T> get, Action<T> set)
        {
            // Convert.ToUInt16 throws for negative values or values above 65535 instead of
            // wrapping them.
            StreamHelper.WriteUShort(Stream, Convert.ToUInt16(get()));
        }

        public override void AsUInt32<T>(Func<T> get, Action<T> set)
        {
            StreamHelper.WriteUInt32(Stream, Convert.ToUInt32(get()));
        }

        public override void AsFloat32<T>(Func<T> get, Action<T> set, float coeff)
        {
            // The value is converted to float first; WriteFloat32 then multiplies by coeff and
            // truncates. 12.39 with coeff 10 stores 123.
            StreamHelper.WriteFloat32(Stream, Convert.ToSingle(get()), coeff);
        }

        public override void AsFloat16<T>(Func<T> get, Action<T> set, float coeff)
        {
            StreamHelper.WriteFloat16(Stream, Convert.ToSingle(get()), coeff);
        }

        public override void AsBool<T>(Func<T> get, Action<T> set)
        {
            StreamHelper.WriteBool(Stream, Convert.ToBoolean(get()));
        }

        public override void AsEnum<T>(Func<T> get, Action<T> set)
        {
            // Enums are written as 16-bit numbers to match AsEnum on read.
            StreamHelper.WriteUShort(Stream, Convert.ToUInt16(get()));
        }

        public override void AsByte<T>(Func<T> get, Action<T> set)
        {
            // Advances the position by a single byte, mirroring AsByte on read.
            Stream.WriteByte(Convert.ToByte(get()));
        }
    }
}
