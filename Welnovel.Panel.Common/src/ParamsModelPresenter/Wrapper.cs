/*
 * Declares one field-by-field API used for both reading and writing. Each As... call takes a
 * getter and a setter; a writing subclass uses the getter and a reading subclass uses the setter.
 * This lets a packet's single Serialize method describe its layout for both directions. Skip, Seek
 * and AsComposite are built on top of the abstract calls.
 */
using System;
using System.Text;

namespace Welnovel.Panel.Common.ParamsModelPresenter
{
    public abstract class Wrapper
    {
        protected Wrapper() { }

        protected static readonly Encoding Encoding = Encoding.UTF8;
        public abstract long Position { get; }
        public abstract Wrapper Back(int count);
        public Wrapper Skip(int count)
        {
            for (var i = 0; i < count; i++)
                AsByte(() => 0, v => { });
            return this;
        }
        public Wrapper Seek(long position)
        {
            // Seek only moves forward: from position 10, Seek(14) skips 4 bytes, Seek(10) does
            // nothing and Seek(8) throws.
            position -= Position;
            if (position < 0)
                throw new ArgumentOutOfRangeException();
            if (position <= 0)
                return this;
            return Skip((int)position);
        }

        public abstract int Size { get; }
        public string ProtocolVersion { get; protected set; }

        public abstract void AsString(int count, Func<string> getter, Action<string> setter);
        public abstract void AsBytes(int count, Func<Byte[]> getter, Action<Byte[]> setter);
        public abstract void AsByte<T>(Func<T> getter, Action<T> setter) where T : IConvertible;
        public abstract void AsUInt16<T>(Func<T> getter, Action<T> setter) where T : IConvertible;
        public abstract void AsInt16<T>(Func<T> getter, Action<T> setter) where T : IConvertible;
        public abstract void AsUInt32<T>(Func<T> getter, Action<T> setter) where T : IConvertible;
        public abstract void AsInt32<T>(Func<T> getter, Action<T> setter) where T : IConvertible;
        public abstract void AsSingle<T>(Func<T> getter, Action<T> setter) where T : IConvertible;
        public abstract void AsDouble<T>(Func<T> getter, Action<T> setter) where T : IConvertible;
        public abstract void AsSByte<T>(Func<T> getter, Action<T> setter) where T : IConvertible;

        public void AsComposite<T>(T value) where T : IBinarySerializable
        {
            // The nested object shares this wrapper and its position.
            value.Serialize(this);
        }
    }
}
