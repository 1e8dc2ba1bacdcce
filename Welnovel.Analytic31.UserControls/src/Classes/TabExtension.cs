/*
 * Defines an attached Control property for TabControl; setting it gives a TabControl with no style
 * the TabControlWithControl resource style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.Classes
{
	public static class TabExtension
	{
		public static readonly DependencyProperty ControlProperty = DependencyProperty.RegisterAttached("Control", typeof (object), typeof (TabExtension), new PropertyMetadata(null, ControlChanged));
		private static void ControlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TabControl tabControl = d as TabControl;
			if (tabControl == null)
				return;
			// An explicit style is never overwritten, and only a TabControl target is affected; if
			// the lookup yields no Style, the style stays null.
			if (tabControl.Style == null)
				tabControl.Style = GuiUtils.TryFindResource("TabControlWithControl") as Style;
		}

		public static void SetControl(TabControl element, object value)
		{
			element.SetValue(ControlProperty, value);
		}

		public static object GetControl(TabControl element)
		{
			return element.GetValue(ControlProperty);
		}
	}
}
