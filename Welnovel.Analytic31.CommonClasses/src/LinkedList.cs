/*
 * Doubly linked list with a sentinel head. Root holds default(T) and is never enumerated, Add
 * appends after LastItem, and Remove unlinks a node from its neighbours. When the tail is removed,
 * LastItem moves back to the previous node.
 */
using System.Collections;
using System.Collections.Generic;

namespace Welnovel.Analytic31.CommonClasses
{
    public class LinkedListEx<T>:IEnumerable<Pointer<T>>
    {
        private Pointer<T> _lastItem;
        public LinkedListEx()
        {
            Root = new Pointer<T>(default(T));
            _lastItem = Root;
            Count = 0;
        }

        public int Count { get; set; }

        public void Add(T value)
        {
            var p = new Pointer<T>(value);
            _lastItem.Next = p;
            p.Prev = _lastItem;
            _lastItem = p;
            Count++;
        }

        /// <summary>
        /// The item must be a node of this list other than Root, whose null Prev would throw. The
        /// removed node keeps its Next, so removing the current node inside a foreach does not stop
        /// the loop.
        /// </summary>
        public void Remove(Pointer<T> item)
        {
            var next = item.Next;
            var prev = item.Prev;
            prev.Next = next;
            if (next != null) next.Prev = prev;
            else _lastItem = prev;
            Count--;
        }

        public Pointer<T> LastItem => _lastItem;

        public Pointer<T> Root { get; private set; }

        /// <summary>
        /// Starts after Root and follows Next until null, reading links lazily, so nodes appended
        /// during enumeration are also visited.
        /// </summary>
        public IEnumerator<Pointer<T>> GetEnumerator()
        {
            var item = Root.Next;
            while (item != null)
            {
                yield return item;
                item = item.Next;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Pointer<T>
    {
        public Pointer(T value)
        {
            Value = value;
        }

        public Pointer<T> Next { get; set; }

        public Pointer<T> Prev { get; set; }

        public T Value { get; private set; }
    }
}
