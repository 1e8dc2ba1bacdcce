/*
 * Base class for forward-only streams that move through fixed-size pages. It tracks the stream
 * position and the bytes of the current page, and drops the cached page whenever the position
 * moves into another page. That is how the read and write subclasses know when to load or start a
 * page. Seeking, length and setting the position are not supported; subclasses override Read or
 * Write and the matching Can property.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Welnovel.Msd.Communication.Helpers
{
    public abstract class PageStream : Stream
    {
        private readonly int _pageSize;
        private byte[] _pageBytes;
        private int _streamPosition;
        
        /// <summary>
        /// Reports each chunk of bytes as it is read or written.
        /// </summary>
        public event Action<IEnumerable<byte>> BytesProcessed;

        protected void RaiseBytesProcessed(IEnumerable<byte> bytes)
        {
            // The local copy keeps a handler removed between the check and the call from causing a
            // call on null.
            var bytesProcessed = BytesProcessed;
            if (bytesProcessed != null)
            {
                bytesProcessed(bytes);
            }
        }

        public int PageSize
        {
            get { return _pageSize; }
        }

        protected byte[] PageBytes
        {
            get { return _pageBytes; }
            // Accepts only null or an array of exactly PageSize bytes.
            set
            {
                if (value != null && value.Length != PageSize)
                    throw new ArgumentOutOfRangeException();
                _pageBytes = value;
            }
        }

        protected int StreamPosition
        {
            get { return _streamPosition; }
            // Compares the page number before and after the move. Crossing into another page drops
            // the cached bytes; moves inside the page keep them. Example with page size 4: moving
            // from 5 to 7 keeps the page, from 7 to 8 drops it.
            set
            {
                var number = PageNumber;
                _streamPosition = value;
                if (number != PageNumber)
                {
                    PageBytes = null;
                }
            }
        }

        public int PageNumber
        {
            get { return StreamPosition / PageSize; }
        }

        public int PageOffset
        {
            get { return StreamPosition % PageSize; }
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { return StreamPosition; }
            set { throw new NotSupportedException(); }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The base Flush throws; only the write stream gives it meaning.
        /// </summary>
        public override void Flush()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// _pageSize is set before StreamPosition because the setter divides by PageSize, and a
        /// page size of 0 throws there.
        /// </summary>
        protected PageStream(int pageSize, int position)
        {
            this._pageSize = pageSize;
            StreamPosition = position;
        }
    }
}
