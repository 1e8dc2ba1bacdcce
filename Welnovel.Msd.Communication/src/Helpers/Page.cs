/*
 * Splits a byte range of a paged stream into per-page pieces, each with a page number, an offset
 * within the page and a byte count.
 */
using System.Collections.Generic;
using System;

namespace Welnovel.Msd.Communication.Helpers
{
    internal struct Page
    {
        public readonly int Number;
        public readonly int Offset;
        public readonly int Count;

        /// <summary>
        /// Covers positions from position1 up to, but not including, position2. Example with page
        /// size 4 from 6 to 15: (page 1, offset 2, 2 bytes), then (2, 0, 4), then (3, 0, 3). An
        /// empty range still yields one page with count 0.
        /// </summary>
        public static IEnumerable<Page> Split(int pageSize, int position1, int position2)
        {
            var page = position1 % pageSize;
            var number = Math.Min(pageSize - page, position2 - position1);
            yield return new Page(position1 / pageSize, page, number);
            position1 += number;
            for (; position1 < position2; ) 
            { 
                yield return new Page(position1 / pageSize, 0, Math.Min(pageSize, position2 - position1));
                position1 += pageSize;
            }
        }

        private Page(int number, int offset, int count)
        {
            Number = number;
            Offset = offset;
            Count = count;
        }
    }
}
