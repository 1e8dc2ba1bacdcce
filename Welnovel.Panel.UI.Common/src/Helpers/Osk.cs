/*
 * An attached property for TextBox elements on a tablet, as reported by the registry flag:
 * KeyboardHelper.Show is called when the box gains focus and KeyboardHelper.Hide when it loses
 * focus.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.UI.Common.Helpers
{
	public class Osk
	{
		public static readonly DependencyProperty EnabledProperty =
			DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(Osk), new FrameworkPropertyMetadata(false, EnabledChanged));

		private static void EnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The tablet check runs when the value changes, so on other machines no handlers are
			// ever attached. Targets that are not a TextBox are ignored.
			if (!RegistryHelper.IsTablet)
				return;

			var tb = d as TextBox;
			if (tb == null)
				return;

			if (true.Equals(e.NewValue))
			{
				tb.GotFocus += OnGotFocus;
				tb.LostFocus += OnLostFocus;
			}
			else
			{
				tb.GotFocus -= OnGotFocus;
				tb.LostFocus -= OnLostFocus;
			}
		}

		private static void OnLostFocus(object sender, RoutedEventArgs e)
		{
			if (RegistryHelper.IsTablet)
				KeyboardHelper.Hide();
		}

		private static void OnGotFocus(object sender, RoutedEventArgs e)
		{
			if (RegistryHelper.IsTablet)
				KeyboardHelper.Show();
		}

		public static void SetEnabled(DependencyObject element, bool value)
		{
			element.SetValue(EnabledProperty, value);
		}

		public static bool GetEnabled(DependencyObject element)
		{
			return (bool)element.GetValue(EnabledProperty);
		}
	}
}
