/*
 * Extension methods for walking a WPF element tree up and down. GetParentObject takes one parent
 * step for any DependencyObject, preferring the logical parent and falling back to the visual one.
 * TryFindParent repeats that step until it reaches an ancestor of the requested type.
 * GetChildObjects returns the children of one element, and FindChildren recurses over it to yield
 * all matching descendants lazily. TryFindFromPoint hit-tests a point and then climbs from the hit
 * element with TryFindParent.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Panel.UI.Controls
{
    public static class TreeHelper
    {
        /// <summary>
        /// Recurses one parent step at a time. The child itself is never tested, and null comes
        /// back when the root is passed without a match.
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = GetParentObject(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return TryFindParent<T>(parentObject);
        }

        public static DependencyObject GetParentObject(this DependencyObject child)
        {
            if (child == null)
                return null;

            //handle content elements separately
            ContentElement contentElement = child as ContentElement;
            // A ContentElement is not a Visual, so VisualTreeHelper.GetParent cannot be used for
            // it. Its content host is tried first, then its logical parent, and null ends the walk
            // here.
            if (contentElement != null)
            {
                var parent = ContentOperations.GetParent(contentElement);
                if (parent != null)
                    return parent;

                var fce = contentElement as FrameworkContentElement;
                return fce != null ? fce.Parent : null;
            }

            //also try searching for parent in framework elements (such as DockPanel, etc)
            var frameworkElement = child as FrameworkElement;
            if (frameworkElement != null)
            {
                // The logical parent wins over the visual one; template parts that have no logical
                // parent fall through to the visual parent.
                DependencyObject parent = frameworkElement.Parent;
                if (parent != null)
                    return parent;
            }

            //if it's not a ContentElement, rely on VisualTreeHelper
            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Yields in depth-first pre-order: each child, then its descendants, before its next
        /// sibling. A match is still searched below, so nested matches are all returned.
        /// Enumeration is lazy, so the tree is read only as the result is iterated.
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject source) where T : DependencyObject
        {
            if (source != null)
            {
                var childs = GetChildObjects(source);
                foreach (DependencyObject child in childs)
                {
                    //analyze if children match the requested type
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    //recurse tree
                    foreach (T descendant in FindChildren<T>(child))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        public static IEnumerable<DependencyObject> GetChildObjects(this DependencyObject parent)
        {
            if (parent == null) yield break;

            // Logical children are used for these elements, so template-generated visuals are not
            // reached through them. Children that are not DependencyObjects, such as plain
            // strings, are skipped.
            if (parent is ContentElement || parent is FrameworkElement)
            {
                //use the logical tree for content / framework elements
                foreach (object obj in LogicalTreeHelper.GetChildren(parent))
                {
                    var depObj = obj as DependencyObject;
                    if (depObj != null) yield return (DependencyObject)obj;
                }
            }
            else
            {
                //use the visual tree per default
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    yield return VisualTreeHelper.GetChild(parent, i);
                }
            }
        }

        public static T TryFindFromPoint<T>(UIElement reference, Point point)
            where T : DependencyObject
        {
            // The point is in reference's coordinates. The hit element itself is returned when it
            // already has type T.
            DependencyObject element = reference.InputHitTest(point) as DependencyObject;
            if (element == null) return null;
            else if (element is T) return (T)element;
            else return TryFindParent<T>(element);
        }
    }
}
