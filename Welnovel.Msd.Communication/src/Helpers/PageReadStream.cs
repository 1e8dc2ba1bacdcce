/*
 * Forward-only read stream that fetches whole pages by number from a reader delegate and copies
 * the requested bytes out of them.
 */
using System;
using System.Linq;

namespace Welnovel.Msd.Communication.Helpers
{
    public class PageReadStream : PageStream
    {
        private readonly Func<int, byte[]> _reader;

        public override bool CanRead
        {
            get { return _reader != null; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var done = 0;
            foreach (var page in Page.Split(PageSize, StreamPosition, StreamPosition + count))
            {
                // Loads a page only when none is cached. Moving StreamPosition across a page
                // boundary clears the cache, so each page is fetched once per visit. The reader
                // must return exactly PageSize bytes, or the PageBytes setter throws. A zero count
                // still visits one empty page and may call the reader.
                if (PageBytes == null)
                { 
                    PageBytes = _reader(page.Number); 
                }
                var number = Math.Min(page.Count, count);
                Array.Copy(PageBytes, page.Offset, buffer, offset, number);
                RaiseBytesProcessed(PageBytes.Skip(page.Offset).Take(number));
                StreamPosition += number;
                offset += number;
                count -= number;
                done += number;
            }
            // The pages cover the whole requested range, so done equals count.
            return done;
        }

        public PageReadStream(int pageSize, int position, Func<int, byte[]> reader) : base(pageSize, position)
        {
            _reader = reader;
        }
    }
}
