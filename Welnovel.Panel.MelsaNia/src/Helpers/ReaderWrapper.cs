/*
 * Reading side of Wrapper: each As method reads from the stream and hands the value to the setter,
 * ignoring the getter, so a packet's single Serialize method fills the packet from incoming bytes.
 */
using System;
using System.IO;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    public class ReaderWrapper : Wrapper
    {
        /// <summary>
        /// Enums are built with Enum.ToObject and all other types with Convert.ChangeType, so a
        /// read byte of 1 becomes true for a bool property.
        /// </summary>
        private static T Cast<T>(object value)
        {
            var type = typeof(T);
            if (type.IsEnum)
                return (T) Enum.ToObject(type, value);
            return (T) Convert.ChangeType(value, type);
        }

        private readonly Stream _stream;

        public override long Position
        {
            get { return _stream.Position; }
        }

        public override Wrapper Back(int count)
        {
            // Rewinds only within data already read, and needs a seekable stream.
            if (count > Position)
                throw new ArgumentException();
            _stream.Position -= count;
            return this;
        }

        public override int Size
        {
            get { return (int)_stream.Length; }
        }

        public override void AsString(int count, Func<string> getter, Action<string> setter)
        {
            byte[] bytes = null;
            // The bytes are decoded as UTF-8, so zero padding stays in the string as null
            // characters.
            AsBytes(count, null, v => bytes = v);

            if (bytes != null)
                setter(Encoding.GetString(bytes));
        }

        public override void AsBytes(int count, Func<byte[]> getter, Action<byte[]> setter)
        {
            setter(StreamHelper.ReadBytes(_stream, count, false));
        }

        public override void AsByte<T>(Func<T> getter, Action<T> setter)
        {
            // ReadByte returns -1 at the end of the stream; Math.Max turns that into 0, so reading
            // past the end yields zeros instead of failing.
            setter(Cast<T>(Math.Max(_stream.ReadByte(), 0)));
        }

        public override void AsUInt16<T>(Func<T> getter, Action<T> setter)
        {
            setter(Cast<T>(StreamHelper.ReadUInt16(_stream)));
        }

        public override void AsInt16<T>(Func<T> getter, Action<T> setter)
        {
            setter(Cast<T>(StreamHelper.ReadInt16(_stream)));
        }

        public override void AsUInt32<T>(Func<T> getter, Action<T> setter)
        {
            setter(Cast<T>(StreamHelper.ReadUInt32(_stream)));
        }

        public override void AsInt32<T>(Func<T> getter, Action<T> setter)
        {
            setter(Cast<T>(StreamHelper.ReadInt32(_stream)));
        }

        public override void AsSingle<T>(Func<T> getter, Action<T> setter)
        {
            setter(Cast<T>(StreamHelper.ReadSingle(_stream)));
        }

        public ReaderWrapper(Stream stream)
        {
            _stream = stream;
        }


    }
}
