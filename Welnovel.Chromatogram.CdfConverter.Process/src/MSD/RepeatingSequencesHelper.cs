/*
 * Finds repeating cycles in a list. For each element, the span up to the next equal element is
 * taken as a candidate cycle, and the callback reports whether the element opens a new cycle or
 * continues the current one. Sub and IndexOfItem are the slicing and search steps behind
 * EnumerateRepeatingSequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
    /// <summary>
    ///     查找重复序列项
    /// </summary>
    public static class RepeatingSequencesHelper
    {
        /// <summary>
        ///     查找序列的子序列，子序列从start开始至start + length
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="start"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static IEnumerable<T> Sub<T>(this IEnumerable<T> source, int start, int length)
        {
            // A start past the end, or a zero or negative length, gives an empty sequence.
            return source.Skip(start).Take(length);
        }

        /// <summary>
        ///     确定项在序列中的位置
        /// </summary>
        /// <remarks>
        ///     如果未找到，则返回-1
        /// </remarks>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="item"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        static int IndexOfItem<T>(this IEnumerable<T> source, T item, int startIndex) where T : IEquatable<T>
        {
            // The source is copied to an array on each call, and Equals finds the first match at
            // or after startIndex.
            var sourceArray = source.ToArray();
            for (var i = startIndex; i < sourceArray.Length; i++)
            {
                var currentItem = sourceArray[i];
                if (currentItem.Equals(item))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        ///     列出整个序列所有的重复的子序列项
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="action">每出现一次子序列就会触发事件</param>
        public static void EnumerateRepeatingSequences<T>(this List<T> source, Action<T, T[], bool> action)
            where T : IEquatable<T>
        {
            // currentSequence is the active cycle, and pos is the index in it of the element
            // expected next.
            T[] currentSequence = null;
            var pos = 0;

            for (var i = 0; i < source.Count; i++)
            {
                try
                {
                    // For [A,B,A,B,A]: at i=0, A recurs at 2, so the cycle is [A,B], pos is 1, and
                    // the callback gets true. B, A, B and A then each match the expected element
                    // and get false, with pos alternating between 0 and 1.
                    if (currentSequence == null || !source[i].Equals(currentSequence[pos]))
                    {
                        var nextPos = IndexOfItem(source, source[i], i + 1);

                        // When there is no later match, nextPos is -1, the length is negative and
                        // Take gives an empty array. The element then gets no callback and the
                        // cycle is cleared.
                        currentSequence = source.Sub(i, nextPos - i).ToArray();
                        if (currentSequence.Length == 0)
                        {
                            currentSequence = null;
                            continue;
                        }
                        // Min keeps pos at 0 for a one-element cycle such as [A] from A,A, so the
                        // next A is matched against index 0.
                        pos = Math.Min(1, currentSequence.Length - 1);
                        action(source[i], currentSequence, true);
                        continue;
                    }
                    // The modulo wraps pos back to the cycle's start once the last element has
                    // been matched.
                    action(source[i], currentSequence, false);
                    pos = (pos + 1) % currentSequence.Length;
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
