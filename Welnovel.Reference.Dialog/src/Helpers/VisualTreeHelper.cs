using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Reference.Dialog.Helpers
{
	internal static class VisualTreeHelper
	{
		/// <summary>
		/// Matches the exact runtime type only, so subclasses of T are not collected. The current
		/// element itself is included when it matches.
		/// </summary>
		private static void GetVisualChildren<T>(this DependencyObject current, Collection<T> children) where T : DependencyObject
		{
			if (current != null)
			{
				if (current.GetType() == typeof(T))
				{
					children.Add((T)current);
				}
				for (var i = 0; i < global::System.Windows.Media.VisualTreeHelper.GetChildrenCount(current); i++)
				{
					GetVisualChildren(global::System.Windows.Media.VisualTreeHelper.GetChild(current, i), children);
				}
			}
		}

		/// <summary> 
		/// Analyzes the visual tree in order to find all elements of a given 
		/// type that are descendents of the current element. 
		/// </summary> 
		/// <param name="current">Current element.</param> 
		/// <typeparam name="T">Type of the elements that will be returned.</typeparam> 
		/// <returns> 
		/// All elements of a given type that are descendents of the current element. 
		/// </returns> 
		public static Collection<T> GetVisualChildren<T>(this DependencyObject current) where T : DependencyObject
		{
			// Returns null rather than an empty collection for a null element.
			if (current == null)
			{
				return null;
			}
			var children = new Collection<T>();
			GetVisualChildren(current, children);
			return children;
		}

		/// <summary>
		/// Finds the first T in the template of the given parent, skipping nested elements that
		/// belong to other templates.
		/// </summary>
		public static T GetVisualChild<T, P>(P templatedParent) where T : FrameworkElement where P : FrameworkElement
		{
			return GetVisualChildren<T>(templatedParent).FirstOrDefault(child => Equals(child.TemplatedParent, templatedParent));
		}
	}
}
