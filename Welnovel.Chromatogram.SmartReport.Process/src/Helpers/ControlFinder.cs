/*
 * Walks a FastReport object tree: FindParent climbs Parent links to the nearest ancestor of a
 * requested type, and FindChildren gathers every descendant of a type into a caller-supplied list
 * that it also returns.
 */
using System.Collections.Generic;
using System.Linq;
using FastReport;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    internal static class ControlFinder
    {
        public static T FindParent<T>(this Base source)
            where T : Base
        {
            if (source.Parent == null)
            {
                // Reaching the root without a match yields null.
                return null;
            }

            T result = source.Parent as T;
            if (result == null)
            {
                result = source.Parent.FindParent<T>();
            }
            return result;
        }

        public static IList<T> FindChildren<T>(this Base source, IList<T> result)
            where T : Base
        {
            if (source == null)
            {
                return result;
            }

            // Direct matches are added before any child is searched, so they precede everything
            // found deeper.
            foreach (var @base in source.ChildObjects.OfType<T>())
            {
                result.Add(@base);
            }

            foreach (var child in source.ChildObjects.OfType<Base>())
            {
                child.FindChildren(result);
            }

            return result;
        }
    }
}
