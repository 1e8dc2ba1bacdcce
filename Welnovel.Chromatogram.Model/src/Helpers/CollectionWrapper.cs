/*
 * Pairs a non-null list with a tag object; the tag falls back to the list itself when none is
 * given, so every wrapper has a non-null tag.
 */
using System;
using System.Collections;

namespace Welnovel.Chromatogram.Model.Helpers
{
    public class CollectionWrapper : IWrappable<IList>
    {
        public IList Wrapped { get; private set; }

        public object Tag { get; private set; }

        public CollectionWrapper(IList collection, object tag = null)
        {
            if (collection == null) throw new ArgumentNullException();
            Wrapped = collection;
            Tag = tag ?? collection;
        }
    }
}
