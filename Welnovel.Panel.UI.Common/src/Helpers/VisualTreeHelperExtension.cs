/*
 * Searches the WPF visual tree downward for elements of an exact type and upward for the nearest
 * matching ancestor. It also tests whether an element overlaps its parent's area.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.Panel.UI.Common.Helpers
{
	/// <summary>
	/// The helper for visual tree
	/// </summary>
	public static class VisualTreeHelperExtension
	{
		private static void GetVisualChildren<T>(this DependencyObject current, ICollection<T> children)
			where T : DependencyObject
		{
			if (current == null)
				return;

			// Only the exact runtime type matches, not subclasses. The walk is depth-first, and
			// each node is added before its children.
			if (current.GetType() == typeof(T))
				children.Add((T)current);

			for (var i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
				VisualTreeHelper.GetChild(current, i).GetVisualChildren(children);
		}

		public static Collection<T> GetVisualChildren<T>(this DependencyObject current)
			where T : DependencyObject
		{
			if (current == null)
				return null;

			var children = new Collection<T>();

			// For a content control the Content object is scanned first and then the control's own
			// visual subtree, so matches from the content come first.
			var content = current as ContentControl;
			if (content != null)
				(content.Content as DependencyObject).GetVisualChildren(children);
			
			current.GetVisualChildren(children);

			return children;
		}

		public static T GetVisualChild<T>(this FrameworkElement parent)
			where T : FrameworkElement
		{
			return parent
				.GetVisualChildren<T>()
				.FirstOrDefault();
		}

		public static T GetVisualParent<T>(this UIElement element)
			where T : UIElement
		{
			var current = element;
			// The element itself is checked first. The walk returns null once a parent is not a
			// UIElement.
			while (current != null)
			{
				var result = current as T;
				if (result != null)
					return result;

				current = VisualTreeHelper.GetParent(current) as UIElement;
			}

			return null;
		}

		public static T GetVisualParent<T>(this UIElement element, System.Predicate<T> predicate)
			where T : UIElement
		{
			var current = element;
			while (current != null)
			{
				var result = current as T;
				if (result != null && predicate(result))
					return result;

				current = VisualTreeHelper.GetParent(current) as UIElement;
			}

			return null;
		}

		public static bool IsUserVisible(this UIElement element)
		{
			if (!element.IsVisible)
				return false;

			var container = VisualTreeHelper.GetParent(element) as FrameworkElement;
			// The parent must be a FrameworkElement; otherwise an ArgumentNullException is thrown.
			if (container == null)
				throw new System.ArgumentNullException("container");

			// Maps the element's rendered rectangle into parent coordinates. For example, a 50 by
			// 20 element placed at x 120 in a parent 100 wide spans 120 to 170, does not intersect
			// the parent's area, and gives false.
			var elementBounds = element.TransformToAncestor(container)
				.TransformBounds(new Rect(0.0, 0.0, element.RenderSize.Width, element.RenderSize.Height));

			var containerBounds = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);

			return containerBounds.IntersectsWith(elementBounds);
		}
	}
}
