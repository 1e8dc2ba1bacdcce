/*
 * Implements the reading side of Wrapper. Each As... call reads a value from the stream, converts
 * it to the requested type and passes it to the setter, ignoring the getter. Numeric reads check
 * the ReverseFlag bit for their own type, and position and size come straight from the stream.
 */
using System;
using System.IO;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Common.ParamsModelPresenter
{
    public class ReaderWrapper : Wrapper
    {
        public ReaderWrapper(Stream stream, string protocolVersion, ReverseFlag reverse = ReverseFlag.All)
        {
            _stream = stream;
            _reverse = reverse;
            ProtocolVersion = protocolVersion;
        }
        private readonly Stream _stream;
        private readonly ReverseFlag _reverse;

        /// <summary>
        /// Convert.ChangeType cannot produce an enum, so enums go through Enum.ToObject instead; a
        /// byte 3 read for an enum becomes the member whose value is 3.
        /// </summary>
        private static T Cast<T>(object value)
        {
            var type = typeof(T);
            if (!type.IsEnum)
                return (T)Convert.ChangeType(value, type);

            return (T) Enum.ToObject(type, value);
        }

        public override long Position { get { return _stream.Position; } }
        public override Wrapper Back(int count)
        {
            // Back only moves within bytes already read, and setting Position needs a seekable
            // stream.
            if (count > Position)
                throw new ArgumentException();

            _stream.Position -= count;
            return this;
        }

        public override int Size { get { return (int)_stream.Length; } }
        public override void AsString(int count, Func<String> getter, Action<String> setter)
        {
            Byte[] buffer = null;
            AsBytes(count, null, v => buffer = v);

            // Decodes with the shared UTF-8 encoding; the setter runs only when a buffer came
            // back.
            if (buffer != null)
                setter(Encoding.GetString(buffer));
        }
        public override void AsBytes(int count, Func<Byte[]> getter, Action<Byte[]> setter)
        {
            setter(_stream.ReadBytes(count));
        }
        public override void AsByte<T>(Func<T> getter, Action<T> setter)
        {
            // ReadByte returns -1 at the end of the stream, and Math.Max turns that into 0, so
            // reading past the end yields 0 instead of failing.
            setter(Cast<T>(Math.Max(_stream.ReadByte(), 0)));
        }
        public override void AsSByte<T>(Func<T> getter, Action<T> setter)
        {
            // Reads a byte and reinterprets it as signed, so a stored 0xFF arrives as -1.
            setter(Cast<T>(unchecked((sbyte)Math.Max(_stream.ReadByte(), 0))));
        }
        public override void AsUInt16<T>(Func<T> getter, Action<T> setter)
        {
            // Byte order for each multi-byte type follows that type's own ReverseFlag bit, so
            // UInt16 and Int32 reads can differ.
            setter(Cast<T>(_stream.ReadUInt16(_reverse.HasFlag(ReverseFlag.UInt16))));
        }
        public override void AsInt16<T>(Func<T> getter, Action<T> setter)
        {
            setter(Cast<T>(_stream.ReadInt16(_reverse.HasFlag(ReverseFlag.Int16))));
        }
        public override void AsUInt32<T>(Func<T> getter, Action<T> setter)
        {
            setter(Cast<T>(_stream.ReadUInt32(_reverse.HasFlag(ReverseFlag.UInt32))));
        }
        public override void AsInt32<T>(Func<T> getter, Action<T> setter)
        {
            setter(Cast<T>(_stream.ReadInt32(_reverse.HasFlag(ReverseFlag.Int32))));
        }
        public override void AsSingle<T>(Func<T> getter, Action<T> setter)
        {
            setter(Cast<T>(_stream.ReadSingle(_reverse.HasFlag(ReverseFlag.Single))));
        }
        public override void AsDouble<T>(Func<T> getter, Action<T> setter)
        {
            setter(Cast<T>(_stream.ReadDouble(_reverse.HasFlag(ReverseFlag.Double))));
        }
    }
}
