/*
 * Base for a two-way serializer: every As member takes both a getter and a setter, so a packet
 * describes its layout once, a writer uses the getters and a reader uses the setters. Position and
 * the cursor moves let a layout skip or revisit bytes.
 */
using System;
using System.Text;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    public abstract class Wrapper
    {
        protected static readonly Encoding Encoding = Encoding.UTF8;

        public abstract long Position { get; }
        public abstract Wrapper Back(int count);

        public Wrapper Skip(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // A writer emits a zero byte here and a reader discards one, so skipped regions
                // are zero-filled on output.
                AsByte(() => 0, v => { });
            }
            return this;
        }

        public Wrapper Seek(long position)
        {
            // Seek only moves forward: a target behind the current position throws, the current
            // position itself does nothing, and from 4 a Seek(10) skips 6 bytes.
            position = position - Position;
            if (position < 0) throw new ArgumentOutOfRangeException();
            if (position <= 0)
                return this;
            return Skip((int)position);
        }

        public abstract int Size { get; }

        public abstract void AsString(int count, Func<string> getter, Action<string> setter);
        public abstract void AsBytes(int count, Func<byte[]> getter, Action<byte[]> setter);

        public void AsComposite<T>(T value) where T: IBinarySerializable
        {
            value.Serialize(this);
        }

        public abstract void AsByte<T>(Func<T> getter, Action<T> setter) where T : IConvertible ;
        public abstract void AsUInt16<T>(Func<T> getter, Action<T> setter) where T : IConvertible;
        public abstract void AsInt16<T>(Func<T> getter, Action<T> setter) where T : IConvertible;
        public abstract void AsUInt32<T>(Func<T> getter, Action<T> setter) where T : IConvertible;
        public abstract void AsInt32<T>(Func<T> getter, Action<T> setter) where T : IConvertible;
        public abstract void AsSingle<T>(Func<T> getter, Action<T> setter) where T : IConvertible;
    }
}
