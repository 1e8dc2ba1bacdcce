/*
 * Equality comparer that treats two IIdItem values as equal when their Id strings match; it has
 * one lazily created shared instance.
 */
using System;
using System.Collections.Generic;

namespace Welnovel.Chromatogram.Model
{
    public class IdItemEqualityComparer<T> : EqualityComparer<T> where T : IIdItem
    {
        private static readonly Lazy<IdItemEqualityComparer<T>> LazySingleton = new Lazy<IdItemEqualityComparer<T>>();
        public override bool Equals(T item1, T item2) { return item1.EqualIds(item2); }
        /// <summary>
        /// Null items hash to 0, which matches EqualIds, where two nulls count as equal.
        /// </summary>
        public override int GetHashCode(T item) { return item == null ? 0 : item.Id.GetHashCode(); }
        public static IdItemEqualityComparer<T> Singleton { get { return LazySingleton.Value; } }
    }
}
