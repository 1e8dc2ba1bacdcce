/*
 * Writing side of Wrapper: each As method calls the getter and writes the value to the stream,
 * ignoring the setter, which may be null. Numbers are converted through IConvertible with the
 * invariant culture.
 */
using System;
using System.Globalization;
using System.IO;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    public class WriterWrapper: Wrapper
    {
        private readonly Stream _stream;

        private static readonly IFormatProvider FormatProvider = CultureInfo.InvariantCulture;
        public override long Position
        {
            get { return _stream.Position; }
        }

        public override Wrapper Back(int count)
        {
            if (count > Position)
                throw new ArgumentException();
            // After a rewind, the writes that follow overwrite earlier bytes.
            _stream.Position -= count;
            return this;
        }

        public override int Size
        {
            get { return (int)_stream.Length; }
        }

        public override void AsString(int count, Func<string> getter, Action<string> setter)
        {
            // A null string is written as count zero bytes; longer text is cut at count bytes,
            // which can fall inside a multi-byte UTF-8 character.
            AsBytes(count, () => Encoding.GetBytes(getter() ?? string.Empty), null);
        }

        public override void AsBytes(int count, Func<byte[]> getter, Action<byte[]> setter)
        {
            var bytes = getter();
            // Pads with zeros or truncates to exactly count bytes, so each field keeps a fixed
            // width: 41 42 with a count of 5 becomes 41 42 00 00 00, and a null array becomes
            // count zeros.
            Array.Resize(ref bytes, count);
            StreamHelper.WriteBytes(_stream, bytes, false);
        }

        public override void AsByte<T>(Func<T> getter, Action<T> setter)
        {
            // A value outside the byte range throws OverflowException rather than wrapping.
            _stream.WriteByte(getter().ToByte(FormatProvider));
        }

        public override void AsUInt16<T>(Func<T> getter, Action<T> setter)
        {
            StreamHelper.WriteUInt16(_stream, getter().ToUInt16(FormatProvider));
        }

        public override void AsInt16<T>(Func<T> getter, Action<T> setter)
        {
            StreamHelper.WriteInt16(_stream, getter().ToInt16(FormatProvider));
        }

        public override void AsUInt32<T>(Func<T> getter, Action<T> setter)
        {
            StreamHelper.WriteUInt32(_stream, getter().ToUInt32(FormatProvider));
        }

        public override void AsInt32<T>(Func<T> getter, Action<T> setter)
        {
            StreamHelper.WriteInt32(_stream, getter().ToInt32(FormatProvider));
        }

        public override void AsSingle<T>(Func<T> getter, Action<T> setter)
        {
            StreamHelper.WriteSingle(_stream, getter().ToSingle(FormatProvider));
        }

        public WriterWrapper(Stream stream)
        {
            _stream = stream;
        }
    }
}
