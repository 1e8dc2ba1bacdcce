/*
 * Walks the chain of Owner references upward and finds the nearest owner whose type matches
 * exactly.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Расширения для владельца</summary>
    public static class OwnedExtension
    {
        private const int MaxRecursion = 50;

        /// <summary>Перечислить владельцев объекта</summary>
        public static IEnumerable<object> EnumerateOwners(this IOwned obj)
        {   
            // Enumeration is lazy, so after 50 owners, or inside an owner cycle, the exception is
            // thrown while enumerating rather than at the call; its message names the last owner
            // reached.
            for (var i = 0; i < MaxRecursion; i++)
            {
                if (obj == null) yield break;
                var owner = obj.Owner;
                if (owner == null) yield break;
                yield return owner;
                obj = owner as IOwned;
            }
            throw new System.ArgumentException("Too deep recursion for object: " + obj);
        }

        /// <summary>Найти владельца указанных типов</summary>
        public static object FindOwner(this IOwned obj, params System.Type[] types)
        {
            // Only exact runtime types match, so a base type or an interface never matches; with
            // no types given, the immediate owner is returned.
            return obj.EnumerateOwners().FirstOrDefault(owner => (types.Length <= 0) || types.Any(type => type == owner.GetType()));
        }

        /// <summary>Найти владельца указанного типа</summary>
        public static T FindOwner<T>(this IOwned obj)
        {
            return (T)obj.FindOwner(typeof(T));
        }   
    }
}
