/*
 * Returns the first generic type argument of the type that GetGenericBase returns for a
 * collection's runtime type, or null when it returns none.
 */
using System;
using System.Collections;

namespace Welnovel.Reference.Dialog.Helpers
{
    static class CollectionExtension
    {
        public static Type GetElementType(this ICollection collection)
        {
            var collectionType = collection.GetType().GetGenericBase();
            return collectionType != null ? collectionType.GetGenericArguments()[0] : null;
        }
    }
}
