/*
 * Stores a byte array in a named shared block, with a 4-byte Int32 length in machine byte order
 * followed by the payload. A failed read returns an empty array and writing null stores length
 * zero, so callers treat empty as nothing stored. Changed from the underlying block is raised
 * again with this wrapper as the sender.
 */
using System;
using System.IO;
using System.Threading;

namespace Welnovel.Account
{
    sealed class SharedMemory
    {
        readonly Helpers.SharedMemory _shared;

        public event Action<SharedMemory> Changed;

        static void WriteLength(Stream stream, int length)
        {
            var bytes = BitConverter.GetBytes(length);
            stream.Write(bytes, 0, bytes.Length);
        }

        static int ReadLength(Stream stream)
        {
            var bytes = new byte[4];
            // The count returned by Read is not checked.
            stream.Read(bytes, 0, bytes.Length);
            return BitConverter.ToInt32(bytes, 0);
        }

        public byte[] Buffer
        {
            get
            {
                var buffer = new byte[0];
                try
                {
                    _shared.Read(stream =>
                    {
                        // A negative length throws here and, like any failure in the read, gives
                        // the empty array.
                        buffer = new byte[ReadLength(stream)];
                        stream.Read(buffer, 0, buffer.Length);
                    });
                }
                catch
                {
                }
                return buffer;
            }
            set
            {
                _shared.Write(stream =>
                {
                    if (value == null)
                    {
                        WriteLength(stream, 0);
                        return;
                    }
                    // Callers must keep value.Length + 4 within the capacity passed to the
                    // constructor.
                    WriteLength(stream, value.Length);
                    stream.Write(value, 0, value.Length);
                });
            }
        }

        public SharedMemory(string name, int capacity)
        {
            _shared = new Helpers.SharedMemory(name, capacity, ThreadPriority.Lowest, 10);
            _shared.Changed += shared =>
            {
                var handler = Changed;
                if (handler != null) handler(this);
            };
        }
    }
}
