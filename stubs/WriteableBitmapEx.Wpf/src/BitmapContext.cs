// Stand-in for WriteableBitmapEx's BitmapContext and ReadWriteMode: locks the WriteableBitmap and gives
// the premultiplied BGRA32 pixels of its back buffer as ints.
using System.Collections.Generic;

namespace System.Windows.Media.Imaging
{
    public enum ReadWriteMode
    {
        ReadOnly = 0,
        ReadWrite = 1
    }

    public class BitmapContext : IDisposable
    {
        private static readonly Dictionary<WriteableBitmap, int> Locks = new Dictionary<WriteableBitmap, int>();

        private readonly WriteableBitmap _bitmap;
        private readonly ReadWriteMode _mode;

        public BitmapContext(WriteableBitmap bitmap) : this(bitmap, ReadWriteMode.ReadWrite)
        {
        }

        public BitmapContext(WriteableBitmap bitmap, ReadWriteMode mode)
        {
            _bitmap = bitmap;
            _mode = mode;
            lock (Locks)
            {
                // Nested contexts on one bitmap share one Lock; the outermost Dispose unlocks.
                Locks.TryGetValue(bitmap, out var count);
                if (count == 0) bitmap.Lock();
                Locks[bitmap] = count + 1;
            }
            Width = bitmap.PixelWidth;
            Height = bitmap.PixelHeight;
            unsafe
            {
                Pixels = (int*)bitmap.BackBuffer;
            }
        }

        internal int Width { get; }

        internal int Height { get; }

        internal int Length => Width * Height;

        public unsafe int* Pixels { get; }

        /// <summary>
        /// Copies count bytes between the pixel buffers; offsets are in bytes too.
        /// </summary>
        public static unsafe void BlockCopy(BitmapContext src, int srcOffset, BitmapContext dest, int destOffset, int count)
        {
            Buffer.MemoryCopy((byte*)src.Pixels + srcOffset, (byte*)dest.Pixels + destOffset, (long)dest.Length * 4 - destOffset, count);
        }

        public void Dispose()
        {
            lock (Locks)
            {
                var count = Locks[_bitmap] - 1;
                if (count > 0)
                {
                    Locks[_bitmap] = count;
                    return;
                }
                Locks.Remove(_bitmap);
            }
            if (_mode == ReadWriteMode.ReadWrite)
                _bitmap.AddDirtyRect(new Int32Rect(0, 0, Width, Height));
            _bitmap.Unlock();
        }
    }
}
