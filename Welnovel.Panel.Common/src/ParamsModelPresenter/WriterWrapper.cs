/*
 * Implements the writing side of Wrapper. Each As... call takes the value from the getter,
 * converts it to the wire type with the invariant culture and writes it, ignoring the setter.
 * Numeric writes pass the ReverseFlag bit for their own type to the stream helpers.
 */
using System;
using System.Globalization;
using System.IO;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Common.ParamsModelPresenter
{
    public class WriterWrapper : Wrapper
    {
        public WriterWrapper(Stream stream, string protocolVersion, ReverseFlag reverse = ReverseFlag.All)
        {
            _stream = stream;
            _reverse = reverse;
            ProtocolVersion = protocolVersion;
        }

        private static readonly IFormatProvider FormatProvider = CultureInfo.InvariantCulture;

        private readonly Stream _stream;
        private readonly ReverseFlag _reverse;

        public override long Position { get { return _stream.Position; } }
        public override Wrapper Back(int count)
        {
            // Back rewinds over bytes already written, so later writes overwrite them; setting
            // Position needs a seekable stream.
            if (count > Position)
                throw new ArgumentException();
            _stream.Position -= count;
            return this;
        }

        public override int Size { get { return (int)_stream.Length; } }
        public override void AsString(int count, Func<String> getter, Action<String> setter)
        {
            // A null string is written as count zero bytes.
            AsBytes(count, () => Encoding.GetBytes(getter() ?? String.Empty), null);
        }
        public override void AsBytes(int count, Func<Byte[]> getter, Action<Byte[]> setter)
        {
            var bytes = getter();
            // Resizing pads with zero bytes or cuts to exactly count. With count 4, 2 bytes gain 2
            // zeros and 6 bytes keep their first 4. A null array becomes count zeros.
            Array.Resize(ref bytes, count);
            _stream.WriteBytes(bytes);
        }
        public override void AsByte<T>(Func<T> getter, Action<T> setter)
        {
            // IConvertible conversions check their range, so a getter returning 300 throws
            // OverflowException rather than wrapping.
            _stream.WriteByte(getter().ToByte(FormatProvider));
        }
        public override void AsUInt16<T>(Func<T> getter, Action<T> setter)
        {
            _stream.WriteUInt16(getter().ToUInt16(FormatProvider), _reverse.HasFlag(ReverseFlag.UInt16));
        }
        public override void AsInt16<T>(Func<T> getter, Action<T> setter)
        {
            _stream.WriteInt16(getter().ToInt16(FormatProvider), _reverse.HasFlag(ReverseFlag.Int16));
        }
        public override void AsUInt32<T>(Func<T> getter, Action<T> setter)
        {
            _stream.WriteUInt32(getter().ToUInt32(FormatProvider), _reverse.HasFlag(ReverseFlag.UInt32));
        }
        public override void AsInt32<T>(Func<T> getter, Action<T> setter)
        {
            _stream.WriteInt32(getter().ToInt32(FormatProvider), _reverse.HasFlag(ReverseFlag.Int32));
        }
        public override void AsSingle<T>(Func<T> getter, Action<T> setter)
        {
            _stream.WriteSingle(getter().ToSingle(FormatProvider), _reverse.HasFlag(ReverseFlag.Single));
        }
        public override void AsDouble<T>(Func<T> getter, Action<T> setter)
        {
            _stream.WriteDouble(getter().ToDouble(FormatProvider), _reverse.HasFlag(ReverseFlag.Double));
        }
        public override void AsSByte<T>(Func<T> getter, Action<T> setter)
        {
            // Converted with ToSByte, so negative values are written as two's complement.
            _stream.WriteByte(unchecked((byte)getter().ToSByte(FormatProvider)));
        }
    }
}
