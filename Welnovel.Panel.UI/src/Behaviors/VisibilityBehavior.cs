/*
 * Attached properties that show an element only when its Value and VisibilityBinding properties
 * render to the same text, and collapse it otherwise. Both properties are registered with the same
 * change callback, so setting either one in any order recomputes Visibility from the current pair.
 * Values are compared through Convert.ToString, ignoring case under the current culture, which
 * lets an enum, number or string on one side match text on the other.
 */
using System;
using System.Windows;

namespace Welnovel.Panel.UI.Behaviors
{
    /// <summary>
    /// Visibility behavior
    /// </summary>
    public class VisibilityBehavior
    {
        /// <summary>
        /// VisibilityBindingProperty DependencyProperty
        /// </summary>
        public static readonly DependencyProperty VisibilityBindingProperty =
            DependencyProperty.RegisterAttached("VisibilityBinding", typeof(object), typeof(VisibilityBehavior), new FrameworkPropertyMetadata(default(object), VisibilityBindingChanged));

        /// <summary>
        /// ValueProperty DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.RegisterAttached("Value", typeof(object), typeof(VisibilityBehavior), new FrameworkPropertyMetadata(default(object), VisibilityBindingChanged));

        /// <summary>
        /// SetVisibilityBinding
        /// </summary>
        /// <param name="element">element</param>
        /// <param name="value">value</param>
        public static void SetVisibilityBinding(UIElement element, object value)
        {
            element.SetValue(VisibilityBindingProperty, value);
        }

        /// <summary>
        /// GetVisibilityBinding
        /// </summary>
        /// <param name="element">element</param>
        /// <returns>element value</returns>
        public static object GetVisibilityBinding(UIElement element)
        {
            return element.GetValue(VisibilityBindingProperty);
        }

        /// <summary>
        /// Reads both properties fresh from the object instead of using e.NewValue, because the
        /// change may have come from either property. Any exception is swallowed and leaves
        /// Visibility unchanged.
        /// </summary>
        private static void VisibilityBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The properties can be attached to any DependencyObject, but only a UIElement has
                // Visibility, so other targets are skipped.
                var element = d as UIElement;

                if (element == null) return;

                // Convert.ToString turns a null object into an empty string, so two unset
                // properties compare equal and the element stays Visible.
                string elementValue = Convert.ToString(d.GetValue(ValueProperty));
                string bindingValue = Convert.ToString(d.GetValue(VisibilityBindingProperty));

                // For example, Value = 5 and VisibilityBinding = "5" both give "5" and show the
                // element; "Open" against "OPEN" also matches, while "Open" against null collapses
                // it.
                element.Visibility = String.Equals(elementValue, bindingValue, StringComparison.CurrentCultureIgnoreCase)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// SetValue
        /// </summary>
        /// <param name="element">element</param>
        /// <param name="value">value</param>
        public static void SetValue(UIElement element, object value)
        {
            element.SetValue(ValueProperty, value);
        }

        /// <summary>
        /// GetValue
        /// </summary>
        /// <param name="element">element</param>
        /// <returns>value</returns>
        public static object GetValue(UIElement element)
        {
            return element.GetValue(ValueProperty);
        }
    }
}
