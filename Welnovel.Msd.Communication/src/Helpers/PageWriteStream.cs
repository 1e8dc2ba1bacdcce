/*
 * Forward-only write stream that gathers bytes into one reusable page buffer and hands each
 * completed page, with its number, to a writer delegate. Bytes never written within a page hold
 * the fill value. A partly filled last page goes out on Flush or Dispose.
 */
using System;
using System.Linq;

namespace Welnovel.Msd.Communication.Helpers
{
    public class PageWriteStream : PageStream
    {
        private readonly Action<int, byte[]> _writer;
        /// <summary>
        /// The single page buffer. It is refilled after each hand-off, so the writer must copy the
        /// bytes if it keeps them.
        /// </summary>
        private readonly byte[] _bytes;
        private readonly byte _fill;

        private void FillBytes()
        {
            for (var index = 0; index < _bytes.Length; index++)
            {
                _bytes[index] = _fill;
            }
        }

        public override bool CanWrite
        {
            get { return _writer != null; }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            foreach (var page in Page.Split(PageSize, StreamPosition, StreamPosition + count))
            {
                if (PageBytes == null)
                {
                    PageBytes = _bytes;
                }
                var number = Math.Min(page.Count, count);
                Array.Copy(buffer, offset, PageBytes, page.Offset, number);
                RaiseBytesProcessed(buffer.Skip(offset).Take(number));
                // Flushes while StreamPosition still points into this page, so the page goes out
                // under the right number. Advancing first would move to the next page, and the
                // setter would drop the buffered bytes.
                if (page.Offset + page.Count == PageSize)
                {
                    Flush();
                }
                StreamPosition += number;
                offset += number;
                count -= number;
            }
        }

        public override void Flush()
        {
            if (PageBytes == null)
            {
                return;
            }
            // PageNumber is taken from the current position.
            _writer(PageNumber, PageBytes);
            PageBytes = null;
            FillBytes();
        }

        protected override void Dispose(bool disposing)
        {
            // Flushes only on explicit disposal; the base disposal runs even if the writer throws.
            try
            {
                if (disposing)
                {
                    Flush();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Starting mid-page leaves the bytes of that page before the position at the fill value.
        /// </summary>
        public PageWriteStream(int pageSize, int position, Action<int, byte[]> writer, byte fill = 0) : base(pageSize, position)
        {
            _writer = writer;
            _bytes = new byte[pageSize];
            _fill = fill;
            FillBytes();
        }
    }
}
