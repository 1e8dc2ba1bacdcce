/*
 * Provides attached properties and helpers that size and scale WPF elements from one shared Gui
 * object. Each size, margin or font property, when set, replaces the element's real property with
 * a binding to one of Gui's multiplier or font-size properties, passed through
 * Converters.GuiConverter with the set value as parameter. The same Gui source feeds helpers that
 * build text blocks, icon rectangles and menu items. Other helpers show a single reusable error
 * window, queueing errors until the main window has loaded. The rest copy a visual or its plotted
 * points to the clipboard, or flash a red overlay border on a command.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Controls.Common;
using Welnovel.Controls.Common.UserControls;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Welnovel.A4MSD.UI.Classes;
using Brushes = System.Windows.Media.Brushes;
using Clipboard = System.Windows.Clipboard;
using UserControl = System.Windows.Controls.UserControl;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.UserControls.Classes {
	/// <summary>
	/// Every binding created here uses the static Gui instance as its source, so the elements
	/// follow whatever values Gui holds.
	/// </summary>
	public static class UserControlClasses {
		#region Control type
		/// <summary>
		/// Selects which group of Gui sizes RectSize uses for an element. Elements that never set
		/// it read the default, Button.
		/// </summary>
		public static readonly DependencyProperty ControlTypeProperty = DependencyProperty.RegisterAttached(
			"ControlType", 
			typeof(ControlType), 
			typeof (UserControlClasses),
			new PropertyMetadata(ControlType.Button),
			null
		);

		public static void SetControlType(FrameworkElement element, ControlType value) {
			element.SetValue(ControlTypeProperty, value);
		}

		public static ControlType GetControlType(FrameworkElement element) {
			return (ControlType)element.GetValue(ControlTypeProperty);
		}
		#endregion

		#region RectSize
		/// <summary>
		/// Static field initializers run before this body, so Gui is still null while the
		/// DependencyProperty fields are registered. The cached bindings below are built lazily on
		/// first access, after Gui exists, so their Source is never null.
		/// </summary>
		static UserControlClasses() {
			Gui = new Gui();
		}

		/// <summary>
		/// The single scaling source shared by every binding in this class. It can only be replaced
		/// from inside this class.
		/// </summary>
		public static Gui Gui { get; private set; }

		/// <summary>
		/// Задание размеров элементу управления
		/// </summary>
		public static readonly DependencyProperty RectSizeProperty = DependencyProperty.RegisterAttached(
			"RectSize",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, RectSizeChanged)
		);

		/// <summary>
		/// Dispatches one RectSize value to the attached property for the element's kind. For a
		/// Rectangle it sets both Height and Width through the Up, Context or plain variants, and
		/// each of those callbacks installs the real binding. For a TextBlock or any other element,
		/// only the control type matters and the numeric value is not used. Change callbacks fire
		/// only when a value differs from the old one, so setting HeightUp to a value it already
		/// holds leaves the existing binding in place.
		/// </summary>
		private static void RectSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var fel = d as FrameworkElement;
			if(fel == null) {
				return;
			}
			if(fel is Rectangle) {
				var button = fel.FindVisualParent<Button>();
				// A Button ancestor's control type takes precedence over the element's own, so an
				// icon inside a ButtonUp button is sized as ButtonUp even if the icon itself is
				// unmarked.
				var control = (button == null ? GetControlType(fel) : GetControlType(button));
				switch(control) {
				case ControlType.ButtonUp:
					SetHeightUp(fel, (double) e.NewValue);
					SetWidthUp(fel, (double) e.NewValue);
					break;
				case ControlType.ButtonContext:
					SetHeightContext(fel, (double)e.NewValue);
					SetWidthContext(fel, (double)e.NewValue);
					break;
				default:
					SetHeight(fel, (double)e.NewValue);
					SetWidth(fel, (double)e.NewValue);
					break;
				}
				return;
			}
			if(fel is TextBlock) {
				var button = fel.FindVisualParent<Button>();
				var control = (button == null ? GetControlType(fel) : GetControlType(button));
				// Here RectSize only chooses between the FontSizeUp and FontSize bindings. The
				// number itself does not scale the text.
				fel.ApplyControlTypeBinding(control, TextBlock.FontSizeProperty);
			} else {
				var control = GetControlType(fel);
				fel.ApplyControlTypeBinding(control, Control.FontSizeProperty);
			}
		}

		/// <summary>
		/// Only ButtonUp gets the FontSizeUp source. Every other control type, including ButtonLeft
		/// and ButtonContext, falls back to the plain FontSize binding.
		/// </summary>
		private static void ApplyControlTypeBinding(this DependencyObject dO, ControlType controlType, DependencyProperty dP) {
			if (controlType == ControlType.ButtonUp) {
				BindingOperations.SetBinding(dO, dP, FontSizeUpBinding);
			} else {
				BindingOperations.SetBinding(dO, dP, FontSizeBinding);
			}
		}

		public static void SetRectSize(UIElement element, double value) {
			element.SetValue(RectSizeProperty, value);
		}

		public static double GetRectSize(UIElement element) {
			return (double)element.GetValue(RectSizeProperty);
		}
		#endregion

		#region IsParentScroll
		public static readonly DependencyProperty IsParentScrollProperty = DependencyProperty.RegisterAttached(
			"IsParentScroll",
			typeof(bool),
			typeof(UserControlClasses),
			new PropertyMetadata(false, IsParentScrollChanged)
		);

		/// <summary>
		/// Removing the handler before adding it keeps at most one subscription per element, even
		/// if the property is set to true repeatedly. Setting it to false leaves the handler
		/// removed.
		/// </summary>
		private static void IsParentScrollChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((UIElement) d).PreviewMouseWheel -= UserControlClasses_PreviewMouseWheel;
			if((bool)e.NewValue) {
				((UIElement) d).PreviewMouseWheel += UserControlClasses_PreviewMouseWheel;
			}
		}

		private static void UserControlClasses_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
			var scrollviewer = ((UIElement)sender).FindVisualParent<ScrollViewer>();
			if(scrollviewer == null) {
				return;
			}
			// Delta is an int, so the division truncates. One wheel notch forward (Delta 120)
			// lowers the offset by 40, moving the content toward the top. The event is not marked
			// handled, so routing continues past this handler.
			scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset - e.Delta / 3);
		}

		public static void SetIsParentScroll(UIElement element, bool value) {
			element.SetValue(IsParentScrollProperty, value);
		}

		public static bool GetIsParentScroll(UIElement element) {
			return (bool)element.GetValue(IsParentScrollProperty);
		}
		#endregion

		#region WidthProperty
		public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached(
			"Width",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, WidthChanged)
		);

		/// <summary>
		/// The same pattern runs through all the size regions below. The set value is never written
		/// to the element directly; it becomes the ConverterParameter of a new binding on Gui.Mult,
		/// which replaces any earlier local value or binding on Width.
		/// </summary>
		private static void WidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.WidthProperty, (Binding)GetSizeBinding((double)e.NewValue));
		}

		public static void SetWidth(FrameworkElement element, double value) {
			element.SetValue(WidthProperty, value);
		}

		public static double GetWidth(FrameworkElement element) {
			return (double)element.GetValue(WidthProperty);
		}
		#endregion

		#region WidthLeftProperty
		public static readonly DependencyProperty WidthLeftProperty = DependencyProperty.RegisterAttached(
			"WidthLeft",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, WidthLeftChanged)
		);

		/// <summary>
		/// Same as Width, but bound to Gui.MultLeftFull so the left-side scale applies.
		/// </summary>
		private static void WidthLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.WidthProperty, (Binding) GetLeftSizeBinding((double) e.NewValue));
		}

		public static void SetWidthLeft(FrameworkElement element, double value) {
			element.SetValue(WidthLeftProperty, value);
		}

		public static double GetWidthLeft(FrameworkElement element) {
			return (double)element.GetValue(WidthLeftProperty);
		}
		#endregion

		#region WidthUpProperty
		public static readonly DependencyProperty WidthUpProperty = DependencyProperty.RegisterAttached(
			"WidthUp",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, WidthUpChanged)
		);

		/// <summary>
		/// Bound to Gui.MultUpFull. RectSizeChanged picks this variant for ButtonUp controls.
		/// </summary>
		private static void WidthUpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.WidthProperty, (Binding)GetUpSizeBinding((double)e.NewValue));
		}

		public static void SetWidthUp(FrameworkElement element, double value) {
			element.SetValue(WidthUpProperty, value);
		}

		public static double GetWidthUp(FrameworkElement element) {
			return (double)element.GetValue(WidthUpProperty);
		}
		#endregion

		#region WidthContextProperty
		public static readonly DependencyProperty WidthContextProperty = DependencyProperty.RegisterAttached(
			"WidthContext",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, WidthContextChanged)
		);

		/// <summary>
		/// Bound to Gui.MultContextFull. RectSizeChanged picks this variant for ButtonContext
		/// controls.
		/// </summary>
		private static void WidthContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.WidthProperty, (Binding)GetContextSizeBinding((double)e.NewValue));
		}

		public static void SetWidthContext(FrameworkElement element, double value) {
			element.SetValue(WidthContextProperty, value);
		}

		public static double GetWidthContext(FrameworkElement element) {
			return (double)element.GetValue(WidthContextProperty);
		}
		#endregion

		#region HeightProperty
		public static readonly DependencyProperty HeightProperty = DependencyProperty.RegisterAttached(
			"Height",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, HeightChanged)
		);

		private static void HeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.HeightProperty, (Binding) GetSizeBinding((double) e.NewValue));
		}

		public static void SetHeight(FrameworkElement element, double value) {
			element.SetValue(HeightProperty, value);
		}

		public static double GetHeight(FrameworkElement element) {
			return (double)element.GetValue(HeightProperty);
		}
		#endregion

		#region HeightLeftProperty
		public static readonly DependencyProperty HeightLeftProperty = DependencyProperty.RegisterAttached(
			"HeightLeft",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, HeightLeftChanged)
		);

		private static void HeightLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.HeightProperty, (Binding) GetLeftSizeBinding((double)e.NewValue));
		}

		public static void SetHeightLeft(FrameworkElement element, double value) {
			element.SetValue(HeightLeftProperty, value);
		}

		public static double GetHeightLeft(FrameworkElement element) {
			return (double)element.GetValue(HeightLeftProperty);
		}
		#endregion

		#region HeightUpProperty
		public static readonly DependencyProperty HeightUpProperty = DependencyProperty.RegisterAttached(
			"HeightUp",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, HeightUpChanged)
		);

		private static void HeightUpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.HeightProperty, (Binding) GetUpSizeBinding((double)e.NewValue));
		}

		public static void SetHeightUp(FrameworkElement element, double value) {
			element.SetValue(HeightUpProperty, value);
		}

		public static double GetHeightUp(FrameworkElement element) {
			return (double)element.GetValue(HeightUpProperty);
		}
		#endregion

		#region HeightContextProperty
		public static readonly DependencyProperty HeightContextProperty = DependencyProperty.RegisterAttached(
			"HeightContext",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, HeightContextChanged)
		);

		private static void HeightContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.HeightProperty, (Binding)GetContextSizeBinding((double)e.NewValue));
		}

		public static void SetHeightContext(FrameworkElement element, double value) {
			element.SetValue(HeightContextProperty, value);
		}

		public static double GetHeightContext(FrameworkElement element) {
			return (double)element.GetValue(HeightContextProperty);
		}
		#endregion

		#region MaxHeightProperty
		public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.RegisterAttached(
			"MaxHeight",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, MaxHeightChanged)
		);

		/// <summary>
		/// The limit properties (MaxHeight, MinHeight, MaxWidth, MinWidth) all scale through the
		/// plain Mult path, like Width and Height.
		/// </summary>
		private static void MaxHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.MaxHeightProperty, (Binding) GetSizeBinding((double)e.NewValue));
		}

		public static void SetMaxHeight(this UIElement element, double value) {
			element.SetValue(MaxHeightProperty, value);
		}

		public static double GetMaxHeight(UIElement element) {
			return (double)element.GetValue(MaxHeightProperty);
		}
		#endregion

		#region MinHeightProperty
		public static readonly DependencyProperty MinHeightProperty = DependencyProperty.RegisterAttached(
			"MinHeight",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, MinHeightChanged)
		);

		private static void MinHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.MinHeightProperty, (Binding) GetSizeBinding((double)e.NewValue));
		}

		public static void SetMinHeight(UIElement element, double value) {
			element.SetValue(MinHeightProperty, value);
		}

		public static double GetMinHeight(UIElement element) {
			return (double)element.GetValue(MinHeightProperty);
		}
		#endregion

		#region MaxWidthProperty
		public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.RegisterAttached(
			"MaxWidth",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, MaxWidthChanged)
		);

		private static void MaxWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.MaxWidthProperty, (Binding) GetSizeBinding((double)e.NewValue));
		}

		public static void SetMaxWidth(UIElement element, double value) {
			element.SetValue(MaxWidthProperty, value);
		}

		public static double GetMaxWidth(UIElement element) {
			return (double)element.GetValue(MaxWidthProperty);
		}
		#endregion

		#region MinWidthProperty
		public static readonly DependencyProperty MinWidthProperty = DependencyProperty.RegisterAttached(
			"MinWidth",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, MinWidthChanged)
		);

		private static void MinWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.MinWidthProperty, (Binding) GetSizeBinding((double)e.NewValue));
		}

		public static void SetMinWidth(UIElement element, double value) {
			element.SetValue(MinWidthProperty, value);
		}

		public static double GetMinWidth(UIElement element) {
			return (double)element.GetValue(MinWidthProperty);
		}
		#endregion

		#region ElementHeight
		public static readonly DependencyProperty ElementHeightProperty = DependencyProperty.RegisterAttached(
			"ElementHeight",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, ElementHeightChanged)
		);

		/// <summary>
		/// Scales the ElementHeight property of ExtensionSelector rather than a FrameworkElement
		/// size. The setter and getter accept only that control type.
		/// </summary>
		private static void ElementHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, Welnovel.Analytic31.UserControls.SpecialControls.ExtensionSelector.ElementHeightProperty, (Binding)GetSizeBinding((double)e.NewValue));
		}

		public static void SetElementHeight(Welnovel.Analytic31.UserControls.SpecialControls.ExtensionSelector element, double value) {
			element.SetValue(ElementHeightProperty, value);
		}

		public static double GetElementHeight(Welnovel.Analytic31.UserControls.SpecialControls.ExtensionSelector element) {
			return (double)element.GetValue(ElementHeightProperty);
		}
		#endregion

		#region ElementHeightLeft
		public static readonly DependencyProperty ElementHeightLeftProperty = DependencyProperty.RegisterAttached(
			"ElementHeightLeft",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, ElementHeightLeftChanged)
		);

		private static void ElementHeightLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, Welnovel.Analytic31.UserControls.SpecialControls.ExtensionSelector.ElementHeightProperty, (Binding) GetLeftSizeBinding((double)e.NewValue));
		}

		public static void SetElementHeightLeft(Welnovel.Analytic31.UserControls.SpecialControls.ExtensionSelector element, double value) {
			element.SetValue(ElementHeightLeftProperty, value);
		}

		public static double GetElementHeightLeft(Welnovel.Analytic31.UserControls.SpecialControls.ExtensionSelector element) {
			return (double)element.GetValue(ElementHeightLeftProperty);
		}
		#endregion

		#region MarginProperty
		public static readonly DependencyProperty MarginProperty = DependencyProperty.RegisterAttached(
			"Margin",
			typeof(Thickness),
			typeof(UserControlClasses),
			new PropertyMetadata(new Thickness(), MarginChanged)
		);

		/// <summary>
		/// The Thickness itself is passed as the converter parameter, so the converter is handed a
		/// Thickness here instead of a double.
		/// </summary>
		private static void MarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.MarginProperty, (Binding) GetMarginBinding((Thickness)e.NewValue));
		}

		public static void SetMargin(UIElement element, Thickness value) {
			element.SetValue(MarginProperty, value);
		}

		public static Thickness GetMargin(UIElement element) {
			return (Thickness) element.GetValue(MarginProperty);
		}
		#endregion

		#region MarginLeftProperty
		public static readonly DependencyProperty MarginLeftProperty = DependencyProperty.RegisterAttached(
			"MarginLeft",
			typeof(Thickness),
			typeof(UserControlClasses),
			new PropertyMetadata(new Thickness(), MarginLeftChanged)
		);

		private static void MarginLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, FrameworkElement.MarginProperty, (Binding) GetMarginBinding(   (Thickness)e.NewValue));
		}

		public static void SetMarginLeft(UIElement element, Thickness value) {
			element.SetValue(MarginLeftProperty, value);
		}

		public static Thickness GetMarginLeft(UIElement element) {
			return (Thickness) element.GetValue(MarginLeftProperty);
		}
		#endregion

		#region ArrowHeightProperty
		public static readonly DependencyProperty ArrowHeightProperty = DependencyProperty.RegisterAttached(
			"ArrowHeight",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, ArrowHeightChanged)
		);

		private static void ArrowHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			// Targets SplitButton's own arrow dimension properties, with the same Mult scaling as
			// other sizes.
			BindingOperations.SetBinding(d, SplitButton.ArrowHeightProperty, (Binding) GetSizeBinding((double)e.NewValue));
		}

		public static void SetArrowHeight(SplitButton element, double value) {
			element.SetValue(ArrowHeightProperty, value);
		}

		public static double GetArrowHeight(SplitButton element) {
			return (double)element.GetValue(ArrowHeightProperty);
		}
		#endregion

		#region ArrowWidthProperty
		public static readonly DependencyProperty ArrowWidthProperty = DependencyProperty.RegisterAttached(
			"ArrowWidth",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, ArrowWidthChanged)
		);

		private static void ArrowWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			BindingOperations.SetBinding(d, SplitButton.ArrowWidthProperty, (Binding) GetSizeBinding((double)e.NewValue));
		}

		public static void SetArrowWidth(SplitButton element, double value) {
			element.SetValue(ArrowWidthProperty, value);
		}

		public static double GetArrowWidth(SplitButton element) {
			return (double)element.GetValue(ArrowWidthProperty);
		}
		#endregion

		/// <summary>
		/// Scales a text element's font size relative to Gui.FontSize. The default 0 means no
		/// scaling.
		/// </summary>
		public static readonly DependencyProperty FontScaleProperty = DependencyProperty.RegisterAttached(
			"FontScale",
			typeof(double),
			typeof(UserControlClasses),
			new PropertyMetadata(0.0, FontScaleChanged)
		);

		/// <summary>
		/// Holds exceptions reported before the main window finished initializing, until
		/// MainWindowLoaded shows them. Access is guarded by locking the list itself.
		/// </summary>
		private static readonly List<Exception> NeedToShow = new List<Exception>();

		private static void FontScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var scale = (double) e.NewValue;
			if (d is TextBlock) {
				// A scale of 0, a negative value or exactly 1 removes the binding, so the
				// element's own, styled or inherited font size applies again. For example, 1.2
				// binds to Gui.FontSize through the converter with 1.2 as parameter. Elements that
				// are neither TextBlock nor Control are ignored.
				if (scale <= 0 || scale == 1.0) {
					BindingOperations.ClearBinding(d, TextBlock.FontSizeProperty);
				} else {
					BindingOperations.SetBinding(d, TextBlock.FontSizeProperty, (Binding) GetFontSizeBinding(scale));
				}
			} else if (d is Control) {
				if (scale <= 0 || scale == 1.0) {
					BindingOperations.ClearBinding(d, Control.FontSizeProperty);
				} else {
					BindingOperations.SetBinding(d, Control.FontSizeProperty, (Binding) GetFontSizeBinding(scale));
				}
			}
		}

		public static void SetFontScale(UIElement element, double value) {
			element.SetValue(FontScaleProperty, value);
		}

		public static double GetFontScale(UIElement element) {
			return (double) element.GetValue(FontScaleProperty);
		}

		/// <summary>
		/// Does nothing unless the window exists and its content is a PassportNew. In that case it
		/// asks the passport to refill its combo boxes from stored values.
		/// </summary>
		public static void UpdateItemsPassportWindow(this ContentToolWindow window) {
			if (window == null) {
				return;
			}
			var pass = window.Content as PassportNew;
			if (pass == null) {
				return;
			}
			pass.UpdateComboboxWithStoredValues();
		}

		private static Binding _fontSizeBinding;

		/// <summary>
		/// One Binding instance is created lazily and shared by every target. WPF does not allow a
		/// Binding to be changed once it has been used, so callers must not modify the returned
		/// object. The same holds for the other cached bindings below.
		/// </summary>
		public static Binding FontSizeBinding {
			get {
				return _fontSizeBinding ?? (_fontSizeBinding = new Binding("FontSize") {
					Source = Gui,
				});
			}
		}

		private static Binding _fontSizeLeftBinding;

		public static Binding FontSizeLeftBinding {
			get {
				return _fontSizeLeftBinding ?? (_fontSizeLeftBinding = new Binding("FontSizeLeft") {
					Source = Gui,
				});
			}
		}

		private static Binding _fontSizeUpBinding;

		public static Binding FontSizeUpBinding {
			get {
				return _fontSizeUpBinding ?? (_fontSizeUpBinding = new Binding("FontSizeUp") {
					Source = Gui,
				});
			}
		}

		/// <summary>
		/// A new binding is built on every call, because each scale needs its own
		/// ConverterParameter and a shared instance could not carry different ones.
		/// </summary>
		public static Binding GetFontSizeBinding(double scale) {
			return new Binding("FontSize") {
				Source = Gui,
				Converter = Converters.GuiConverter,
				ConverterParameter = scale,
			};
		}

		/// <summary>
		/// The size-binding factories differ only in the Gui property path: Mult, MultLeftFull,
		/// MultUpFull or MultContextFull. Each returns a fresh Binding carrying the requested size.
		/// </summary>
		public static Binding GetSizeBinding(double size) {
			return new Binding("Mult") {
									Source = Gui,
									Converter = Converters.GuiConverter,
									ConverterParameter = size,
								};
		}
		public static Binding GetLeftSizeBinding(double size) {
			return new Binding("MultLeftFull") {
				Source = Gui,
				Converter = Converters.GuiConverter,
				ConverterParameter = size,
			};
		}
		public static Binding GetUpSizeBinding(double size) {
			return new Binding("MultUpFull") {
				Source = Gui,
				Converter = Converters.GuiConverter,
				ConverterParameter = size,
			};
		}
		public static Binding GetContextSizeBinding(double size) {
			return new Binding("MultContextFull") {
				Source = Gui,
				Converter = Converters.GuiConverter,
				ConverterParameter = size,
			};
		}

		public static Binding GetMarginBinding(Thickness thickness) {
			return new Binding("Mult") {
				Source = Gui,
				Converter = Converters.GuiConverter,
				ConverterParameter = thickness,
			};
		}

		public static Binding GetMarginLeftBinding(Thickness thickness) {
			return new Binding("MultLeftFull") {
				Source = Gui,
				Converter = Converters.GuiConverter,
				ConverterParameter = thickness,
			};
		}

		/// <summary>
		/// Builds a TextBlock whose font size follows Gui. ButtonUp and ButtonLeft get their own
		/// font-size sources. Button, MenuItem (the default) and every other type use the plain
		/// FontSize binding.
		/// </summary>
		public static TextBlock CreateTextBlock(this string text, ControlType type = ControlType.MenuItem) {
			var textBlock = new TextBlock {
				Text = text,
			};
			switch (type) {
			case ControlType.Button:
				BindingOperations.SetBinding(textBlock, TextBlock.FontSizeProperty, FontSizeBinding);
				break;
			case ControlType.ButtonUp:
				BindingOperations.SetBinding(textBlock, TextBlock.FontSizeProperty, FontSizeUpBinding);
				break;
			case ControlType.ButtonLeft:
				BindingOperations.SetBinding(textBlock, TextBlock.FontSizeProperty, FontSizeLeftBinding);
				break;
			default:
				BindingOperations.SetBinding(textBlock, TextBlock.FontSizeProperty, FontSizeBinding);
				break;
			}
			return textBlock;
		}


		/// <summary>
		/// Resolves the icon key to a brush through GuiUtils.GetBrush with the flag true, then
		/// builds the rectangle the same way as the brush overload.
		/// </summary>
		public static Rectangle CreateRectangle(string iconKey, ControlType type = ControlType.MenuItem) {
			return CreateRectangle(GuiUtils.GetBrush(iconKey, true), type);
		}

		public static Rectangle CreateRectangle(System.Windows.Media.Brush brush, ControlType type = ControlType.MenuItem) {
			var rect = new Rectangle() {
				Fill = brush,
			};
			// Only Button (22 scaled through Mult), ButtonLeft (22 scaled through MultLeftFull)
			// and MenuItem (16 scaled through Mult) get bound sizes. Any other type returns a
			// rectangle with no width or height set, so layout alone decides its size.
			switch (type) {
			case ControlType.Button:
				BindingOperations.SetBinding(rect, Rectangle.WidthProperty, ButtonIconSizeBinding);
				BindingOperations.SetBinding(rect, Rectangle.HeightProperty, ButtonIconSizeBinding);
					break;
			case ControlType.ButtonLeft:
				BindingOperations.SetBinding(rect, Rectangle.WidthProperty, ButtonLeftIconSizeBinding);
				BindingOperations.SetBinding(rect, Rectangle.HeightProperty, ButtonLeftIconSizeBinding);
					break;
			case ControlType.MenuItem:
				BindingOperations.SetBinding(rect, Rectangle.WidthProperty, MenuItemIconSizeBinding);
				BindingOperations.SetBinding(rect, Rectangle.HeightProperty, MenuItemIconSizeBinding);
				break;
			}
			return rect;
		}

		/// <summary>
		/// Finds the list item under point p, which is in the ListBox's coordinates. The walk
		/// begins at the hit element's parent and climbs the visual tree until
		/// ItemContainerGenerator recognizes a container. It returns null when nothing is hit or
		/// when the root is reached without finding a container.
		/// </summary>
		public static object GetDataFromListBox(ListBox listBox, Point p)   {
			var element = listBox.InputHitTest(p) as UIElement;
			var data = DependencyProperty.UnsetValue;
			if (element == null) {
				return null;
			}
			// ItemFromContainer returns DependencyProperty.UnsetValue for elements that are not
			// item containers, which is why that value keeps the loop going.
			while (data == DependencyProperty.UnsetValue) {
				element = VisualTreeHelper.GetParent(element) as UIElement;
				if (element == null) {
					break;
				}
				data = listBox.ItemContainerGenerator.ItemFromContainer(element);
			}
			return data == DependencyProperty.UnsetValue ? null : data;
		}



		/// <summary>
		/// Builds a horizontal panel with a 16-unit icon and a vertically centred label, meant as a
		/// menu header. A null brush leaves the icon slot empty but keeps its space.
		/// </summary>
		public static object GetHeaderMenuItem(string text, System.Windows.Media.Brush brush = null) {
			var sp = new StackPanel() {
				Orientation = System.Windows.Controls.Orientation.Horizontal,
			};
			// The literal 16 width and height are immediately replaced by Binding16, so the icon
			// actually follows Gui.Mult. The fixed 2-unit margin is not scaled.
			sp.Children.Add(ApplyBinding16(new Rectangle() {
				Width = 16,
				Height = 16,
				Fill = brush,
				Margin = new Thickness(2),
			}));
			var textBlock = CreateTextBlock(text);
			textBlock.VerticalAlignment = VerticalAlignment.Center;
			sp.Children.Add(textBlock);
			return sp;
		}

		/// <summary>
		/// Appends items built from args to an existing menu, or to a new one when root is null,
		/// and returns that menu.
		/// </summary>
		public static System.Windows.Controls.ContextMenu CreateContextMenu(this ContextMenu root, params object[] args) {
			var menu = root ?? CreateContextMenu();
			CreateMenuItems(menu.Items, args);
			return menu;
		}

		/// <summary>
		/// Copies Gui.FontSize once at creation, so later changes to Gui's font size do not reach
		/// this menu.
		/// </summary>
		public static ContextMenu CreateContextMenu() {
			var menu = new System.Windows.Controls.ContextMenu();
			menu.FontSize = Gui.FontSize;
			return menu;
		}

		/// <summary>
		/// Converts each argument into something a menu collection can hold. An IEnumerable
		/// argument is expanded one level. Null arguments and null items are skipped. Commands
		/// become MenuItems, existing MenuItems are reused, and anything else is added as is or
		/// after casting to Separator. Each MenuItem added here is set up on its first Loaded event
		/// rather than at once.
		/// </summary>
		public static void CreateMenuItems(this IList col, params object[] args) {
			if(args == null) {
				return;
			}
			foreach(var val in args) {
				if(val == null) {
					continue;
				}
				var enumerable = new List<object>();
				if(val is IEnumerable) {
					enumerable.AddRange(((IEnumerable) val).Cast<object>());
				} else {
					enumerable.Add(val);
				}
				foreach(var element in enumerable) {
					if(element == null) {
						continue;
					}
					{
						//Исключаем прикрепление созданного ранее элемента
						var fe = element as FrameworkElement;
						// An element can have only one logical parent, so an element already
						// placed in a top-level Menu or ContextMenu is detached before being added
						// again. Only MenuBase parents are handled; an item nested under another
						// MenuItem is not detached here.
						if(fe != null) {
							var parent = fe.Parent as System.Windows.Controls.Primitives.MenuBase;
							if(parent != null) {
								parent.Items.Remove(fe);
							}
						}
					}
					{
						// The header falls back to the command's Text when none is given. The
						// parameter is passed through as CommandParameter.
						var cmParam = element as CommandWithParam;
						if(cmParam != null) {
							var menuItem = new System.Windows.Controls.MenuItem() {
								Command = cmParam.Command,
								Header = cmParam.Header ?? cmParam.Command.Text,
								CommandParameter = cmParam.Param,
							};
							menuItem.Loaded += menuItem_Loaded;
							col.Add(menuItem);
							continue;
						}
					}
					if(element is System.Windows.Controls.MenuItem) {
						var menuItem = (System.Windows.Controls.MenuItem) element;
						// Unsubscribing before subscribing stops a MenuItem passed in more than
						// once from getting duplicate Loaded handlers.
						menuItem.Loaded -= menuItem_Loaded;
						menuItem.Loaded += menuItem_Loaded;
						col.Add(menuItem);
						continue;
					}
					// A MenuEx is not added itself. A new MenuItem carries its Command and
					// CommandTarget, and SetupMenuItem later fills in the header and icon from the
					// command.
					if(element is MenuEx) {
						var menuEx = (MenuEx) element;
						var menuItem = new System.Windows.Controls.MenuItem() {
							Command = menuEx.Command,
							CommandTarget = menuEx.CommandTarget,
						};
						menuItem.Loaded += menuItem_Loaded;
						col.Add(menuItem);
						
						continue;
					}
					{
						var command = element as IAnalytic31Command;
						if(command == null) {
							// Elements that are neither commands nor MenuItems are added as is, or
							// in their Separator form when Utils.Cast yields one.
							var separator = Utils.Cast<Separator>(element);
							col.Add(separator == null ? element : separator);
						} else {
							var menuItem = new System.Windows.Controls.MenuItem {
								Command = command,
							};
							menuItem.Loaded += menuItem_Loaded;
							col.Add(menuItem);
						}
					}
				}
			}
		}

		/// <summary>
		/// Detaches itself on the first Loaded event, so the setup runs once even if the item is
		/// unloaded and loaded again.
		/// </summary>
		static void menuItem_Loaded(object sender, RoutedEventArgs e) {
			var menuItem = (System.Windows.Controls.MenuItem)sender;
			menuItem.Loaded -= menuItem_Loaded;
			SetupMenuItem(menuItem);
		}


		/// <summary>
		/// Sets up only the direct MenuItem children. SetupMenuItem itself recurses into their
		/// submenus.
		/// </summary>
		public static void SetupContextMenu(ContextMenu contextMenu) {
			foreach(var item in contextMenu.Items) {
				var menuItem = item as System.Windows.Controls.MenuItem;
				if(menuItem != null) {
					SetupMenuItem(menuItem);
				}
			}
		}

		private static Binding _menuItemIconSizeBinding;
		/// <summary>
		/// A 16-unit icon size scaled through Gui.Mult, shared by every menu icon that
		/// CreateRectangle builds.
		/// </summary>
		public static Binding MenuItemIconSizeBinding {
			get {
				if(_menuItemIconSizeBinding == null) {
					_menuItemIconSizeBinding = new Binding("Mult") {
						Source = Gui,
						Converter = Converters.GuiConverter,
						ConverterParameter = 16.0,
					};
				}
				return _menuItemIconSizeBinding;
			}
		}

		/// <summary>
		/// Base icon sizes in unscaled units. The button icon bindings pass 22 to the converter.
		/// </summary>
		private const double verticalIconSize = 22;
		public static double VerticalIconSize {
			get { return verticalIconSize; }
		}

		private const double verticalIconSizeLarge = 30;
		public static double VerticalIconSizeLarge {
			get { return verticalIconSizeLarge; }
		}

		private static Binding _buttonIconSizeBinding;
		/// <summary>
		/// The same 22-unit base as ButtonLeftIconSizeBinding, but scaled by Mult instead of
		/// MultLeftFull.
		/// </summary>
		public static Binding ButtonIconSizeBinding {
			get {
				if(_buttonIconSizeBinding == null) {
					_buttonIconSizeBinding = new Binding("Mult") {
						Source = Gui,
						Converter = Converters.GuiConverter,
						ConverterParameter = VerticalIconSize
					};
				}
				return _buttonIconSizeBinding;
			}
		}
		
		private static Binding _buttonLeftIconSizeBinding;
		public static Binding ButtonLeftIconSizeBinding {
			get {
				if(_buttonLeftIconSizeBinding == null) {
					_buttonLeftIconSizeBinding = new Binding("MultLeftFull") {
						Source = Gui,
						Converter = Converters.GuiConverter,
						ConverterParameter = VerticalIconSize
					};
				}
				return _buttonLeftIconSizeBinding;
			}
		}

		/// <summary>
		/// Fills in a MenuItem's header, gesture text and icon from its command, then repeats this
		/// for every nested MenuItem. The header and gesture text are taken only when no header was
		/// set, so an explicit header also suppresses the gesture text. The gesture string is
		/// localized for the current UI culture.
		/// </summary>
		public static void SetupMenuItem(this System.Windows.Controls.MenuItem menuItem) {
			var menuItemCopy = menuItem;
			menuItemCopy.ClipToBounds = true;
			var command = menuItemCopy.Command as IAnalytic31Command;
			if (menuItemCopy.Header == null && command != null) {
				menuItemCopy.Header = command.Text;
				var gesture = command.Gesture;
				if (gesture != null) {
					menuItemCopy.InputGestureText = gesture.GetDisplayStringForCulture(CultureInfo.CurrentUICulture);
				}
			}
			//Применить иконки
			//Если не игнорируем иконку
			if (MenuAttr.GetIgnoreIconKey(menuItemCopy) == false) {
				//Задана иконка через аттрибут
				var brush = GuiUtils.GetBrush(MenuAttr.GetIconKey(menuItemCopy), false);
				// The icon key set on the item takes priority over the command's Icon. GetBrush is
				// called with false here, unlike CreateRectangle's true.
				if (brush == null) {
					//Иконка задана в Command
					if (command != null) {
						brush = command.Icon;
					}
				}
				//Установим иконку
				if (brush != null) {
					// The icon is rebuilt on every call, so running setup twice replaces the
					// previous icon rectangle.
					menuItemCopy.Icon = CreateRectangle(brush, ControlType.MenuItem);
				}
			}
			// Child items that are not MenuItems, such as separators, are skipped.
			foreach (var el in menuItem.Items) {
				menuItemCopy = el as System.Windows.Controls.MenuItem;
				if (menuItemCopy != null) {
					SetupMenuItem(menuItemCopy);
				}
			}
		}

		private static Binding _binding16;

		/// <summary>
		/// Same parameters as MenuItemIconSizeBinding, but a separate cached instance used by
		/// ApplyBinding16.
		/// </summary>
		public static Binding Binding16 {
			get {
				if(_binding16 == null) {
					_binding16 = new Binding("Mult") {
						Source = Gui,
						Converter = Converters.GuiConverter,
						ConverterParameter = 16.0,
					};
				}
				return _binding16;
			}
		}

		/// <summary>
		/// Binds both dimensions to the shared 16-unit binding, replacing any width or height
		/// already set on the rectangle. It returns the same rectangle so calls can be chained.
		/// </summary>
		public static Rectangle ApplyBinding16(this Rectangle rectangle) {
			BindingOperations.SetBinding(rectangle, Rectangle.WidthProperty, Binding16);
			BindingOperations.SetBinding(rectangle, Rectangle.HeightProperty, Binding16);
			return rectangle;
		}

		/// <summary>
		/// GuiUtils builds the rectangle from the value at 16 units, and the binding then makes its
		/// size follow Gui.
		/// </summary>
		public static Rectangle CreateMenuIcon(string value) {
			return ApplyBinding16(GuiUtils.ConvertToRectangle(value, 16.0));
		}

		/// <summary>
		/// Looks up an element's icon brush and caches it on the element through MenuAttr, so later
		/// calls return the cached brush at once. A brush is found only for a Button with an
		/// IAnalytic31Command command or for a ButtonMenu with an icon; every other element gets
		/// null.
		/// </summary>
		public static System.Windows.Media.Brush GetBrush(UIElement uiElement) {
			if(uiElement == null) {
				return null;
			}
			//Сначала пытаемся узнать, не хранится ли цвет у этого элемента в аттрибуте
			var brush = MenuAttr.GetBrush(uiElement);
			if(brush != null) {
				return brush;
			}
			//Вытаскиваем цветовую схему из кнопок, только первые 2 варианта
			var button = uiElement as System.Windows.Controls.Button;
			// A Button without an IAnalytic31Command gets null, and nothing is cached, so the
			// lookup repeats on the next call.
			if(button != null) {
				var command = button.Command as IAnalytic31Command;
				if(command == null) {
					return null;
				}
				MenuAttr.SetBrush(button, command.Icon);
				return command.Icon;
			}
			var buttonMenu = uiElement as ButtonMenu;
			// InitAllIcons runs first so that Icons.Icon is populated before it is read.
			if(buttonMenu != null) {
				buttonMenu.InitAllIcons();
				var rect = buttonMenu.Icons.Icon;
				if(rect != null) {
					MenuAttr.SetBrush(buttonMenu, rect.Fill);
					return rect.Fill;
				}
			}
			//Не нашлось
			return null;
		}

		/// <summary>
		/// Shows an exception in the shared error window, on the UI thread. Without a running
		/// Application the error is dropped. A call from another thread re-posts itself through
		/// BeginInvoke and returns at once.
		/// </summary>
		public static void ShowError(Exception exception) {
			var app = Application.Current;
			if(app == null){
				return;
			}
			if(GuiUtils.CheckAccess() == false) {
				GuiUtils.BeginInvoke(() => ShowError(exception));
				return;
			}
			// Errors are queued only when a main window exists but is not yet initialized. With no
			// main window at all, the error window is shown immediately.
			var window = app.MainWindow;
			//Если окно еще не загрузилось
			if(window != null && window.IsInitialized == false) {
				lock(NeedToShow) {
					NeedToShow.Add(exception);
				}
				// Unsubscribing first keeps a single Loaded handler, however many errors arrive
				// before the window loads.
				window.Loaded -= MainWindowLoaded;
				window.Loaded += MainWindowLoaded;
				return;
			}
			ShowErrorWindow(exception);
		}

		/// <summary>
		/// Shows every queued exception once the main window has loaded, holding the same lock that
		/// ShowError uses to add them.
		/// </summary>
		private static void MainWindowLoaded(object sender, RoutedEventArgs e) {
			var window = (Window)sender;
			window.Loaded -= MainWindowLoaded;
			lock(NeedToShow) {
				foreach(var exception in NeedToShow) {
					ShowErrorWindow(exception);
				}
			}
		}

		/// <summary>
		/// The open error window, if any. It is reused for new errors and reset to null when it
		/// closes.
		/// </summary>
		private static WindowError _windowError;

		/// <summary>
		/// Prefixes the program version to the full exception text and copies that to the
		/// clipboard. The error is then appended to the single error window, which is created, set
		/// up, registered in storage and shown only when none is open.
		/// </summary>
		private static void ShowErrorWindow(Exception exception) {
			var errorMessage = Analytic31.CommonClasses.Utils.Version + " " + exception.ToString();
			// Clipboard failures are swallowed, so a busy clipboard cannot stop the error from
			// being displayed.
			try {
				Welnovel.Analytic31.CommonClasses.UI.GuiUtils.ClipboardSafeSetText(errorMessage);
			} catch(Exception) {
			}
			var window = _windowError;
			if(window == null) {
				window = new WindowError();
				Welnovel.Analytic31.CommonClasses.UI.GuiUtils.SetupWindow(window, null, true);
				Welnovel.Analytic31.CommonClasses.UI.GuiUtils.RegisterInStorage(window, Welnovel.Analytic31.CommonClasses.Storage.UniversalStorage, "Analytic31WindowError");
				window.OnSendToDeveloper += window_OnSendToDeveloper;
				window.Closed += WindowClosed;
				_windowError = window;
				window.Show();
			}
			window.AddError(errorMessage);
		}

		/// <summary>
		/// Sends the report text together with the program name and the logger file name through
		/// the Mail helper.
		/// </summary>
		private static void window_OnSendToDeveloper(string text) {
			Welnovel.Analytic31.CommonClasses.Mail.CompressAndSend(text, Analytic31.CommonClasses.UI.GuiUtils.Program, Analytic31.CommonClasses.Utils.GetLoggerFileName());
		}

		/// <summary>
		/// Releases both handlers and clears the cached window, so the next error opens a new one.
		/// If the user chose to close the program, CloseAction runs before GuiUtils.Close.
		/// </summary>
		private static void WindowClosed(object sender, EventArgs e) {
			var window = (WindowError) sender;
			window.OnSendToDeveloper -= window_OnSendToDeveloper;
			window.Closed -= WindowClosed;
			_windowError = null;
			if (window.Action == WindowErrorAction.CloseProgram) {
				OnCloseAction();
				Welnovel.Analytic31.CommonClasses.UI.GuiUtils.Close();
			}
		}

		/// <summary>
		/// Optional hook that runs just before the program closes from the error window.
		/// </summary>
		public static Action CloseAction;

		private static void OnCloseAction() {
			// Copying to a local first means a concurrent reset of the field cannot cause a null
			// call between the check and the invocation.
			var closeAction = CloseAction;
			if (closeAction != null) {
				closeAction();
			}
		}

		private static Func<object, string> _captionBitmapDelegate;

		/// <summary>
		/// Can be set only while it is still null. A second non-null assignment throws
		/// Analytic31Exception. Setting it to null first does not block a later assignment.
		/// </summary>
		public static Func<object, string> CaptionBitmapDelegate {
			get { return _captionBitmapDelegate; }
			set {
				if (_captionBitmapDelegate != null) {
					throw new Analytic31Exception("CaptionBitmapDelegate");
				}
				_captionBitmapDelegate = value;
			}
		}

		/// <summary>
		/// Returns null when no delegate is registered, which RenderAsBitmapEx treats as no
		/// caption.
		/// </summary>
		public static string GetCaptionBitmap(object val) {
			var func = CaptionBitmapDelegate;
			return func == null ? null : func(val);
		}

		/// <summary>
		/// Renders the visual, with an optional caption from CaptionBitmapDelegate, and puts the
		/// image on the clipboard.
		/// </summary>
		public static void CopyToClipboard(UIElement visual, object info = null) {
			Exception lastException = null;
			// Makes up to three attempts, sleeping 123 ms after each failure, including the last.
			// Rendering errors are retried along with clipboard errors, since both happen inside
			// the try. Only the final exception is logged, and nothing is thrown to the caller.
			for (var i = 0; i < 3; i++) {
				try {
					Clipboard.SetImage(visual.RenderAsBitmapEx(GetCaptionBitmap(info)));
					lastException = null;
				} catch (Exception ex) {
					lastException = ex;
					Thread.Sleep(123);
					continue;
				}
				break;
			}
			if (lastException != null) {
				StaticLog.Log(lastException, false);
			}
		}

		/// <summary>
		/// Uses the visual itself if it is a PointsPlot, otherwise the first PointsPlot among its
		/// descendants. If neither exists, it does nothing.
		/// </summary>
		public static void CopyToClipboardExcel(UIElement visual) {
			var plot = visual as PointsPlot;
			if (plot == null) {
				plot = visual.FindVisualChildren<PointsPlot>().FirstOrDefault();
			}
			if (plot == null) {
				return;
			}
			CopyToClipboardExcel(plot.GetGraphPoints());
		}

		public static void CopyToClipboardExcel(Point[][] points) {
			var sb = new StringBuilder();
			// The loop has no condition of its own; it ends only at the break when no series has a
			// point at the current index.
			for (var i = 0; ; i++) { 
				var sb2 = new StringBuilder();
				var added = false;
				foreach (var pointArray in points) {
					// Null series are skipped without padding, so the columns of the series after
					// them shift left.
					if (pointArray != null) {
						if (i < pointArray.Length) {
							// Numbers are formatted with the installed UI culture, so the decimal
							// separator follows the machine's system language rather than the
							// user's format settings.
							sb2.Append(string.Format(CultureInfo.InstalledUICulture, "{0}\t{1}\t", pointArray[i].X, pointArray[i].Y));
							added = true;
						} else {
							sb2.Append("\t\t");
						}
					}
				}
				if (!added) {
					break;
				}
				sb.AppendLine(sb2.ToString());
			}
			Analytic31.CommonClasses.UI.GuiUtils.ClipboardSafeSetText(sb.ToString());
		}

		/// <summary>
		/// Draws an optional caption above a visual into one bitmap. The caption uses the main
		/// window's font in black with a 5-unit padding on both axes. The visual is painted through
		/// a VisualBrush below the caption, at its floored descendant bounds.
		/// </summary>
		public static RenderTargetBitmap RenderAsBitmapEx(this Visual visual, string caption) {
			var captionPadding = new Point(5.0, 5.0);
			Size captionSize, totalSize;
			captionSize = new Size();
			var drawingVisual = new DrawingVisual();
			using (var dc = drawingVisual.RenderOpen()) {
				var currentRect = new Rect();
				FormattedText ft = null;
				// With no caption, currentRect stays empty, so the visual starts at (0, 0) and
				// captionSize stays zero.
				if (!string.IsNullOrEmpty(caption)) {
					var window = GuiUtils.MainWindow;
					var typeface = new Typeface(window.FontFamily, window.FontStyle, window.FontWeight, window.FontStretch);
					ft = new FormattedText(caption, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, window.FontSize, Brushes.Black);
					currentRect = new Rect(0.0, 0.0, ft.Width + captionPadding.X, ft.Height + captionPadding.Y);
					captionSize = new Size(currentRect.Width, currentRect.Height);
				}
				var visualSize = GetSize(visual);
				currentRect = new Rect(currentRect.X, currentRect.Y + currentRect.Height, visualSize.Width, visualSize.Height);
				dc.DrawRectangle(new VisualBrush(visual), null, currentRect);
				// The width is the larger of the caption and the visual, and the height is their
				// sum. For example, a caption of 80 by 20 including padding over a 200 by 100
				// visual gives 200 by 120.
				totalSize = new Size(Math.Max(captionSize.Width, visualSize.Width), captionSize.Height + visualSize.Height);
				if (ft != null) {
					// The white band is drawn after the visual and spans the full width, so the
					// caption's strip is filled even when the visual is wider than the text.
					dc.DrawRectangle(System.Windows.Media.Brushes.White, new System.Windows.Media.Pen(System.Windows.Media.Brushes.Transparent, 0.0), new Rect(0.0, 0.0, totalSize.Width, ft.Height + captionPadding.Y));
					dc.DrawText(ft, captionPadding);
				}
			}
			var dpi = visual.GetDpi();
			// Pixel size is the size in device-independent units scaled by the visual's DPI over
			// 96. At 144 DPI, a 200 by 120 image becomes 300 by 180 pixels.
			var rtb = new RenderTargetBitmap((int)(totalSize.Width * dpi.X / DefaultDpi), (int)(totalSize.Height * dpi.Y / DefaultDpi), dpi.X, dpi.Y, System.Windows.Media.PixelFormats.Pbgra32);
			rtb.Render(drawingVisual);
			return rtb;
		}

		public const double DefaultDpi = 96.0;

		/// <summary>
		/// Uses the bounds of the visual and all its descendants, floored to whole units, so
		/// fractional edges are cut rather than rounded up.
		/// </summary>
		private static Size GetSize(Visual visual) {
			var bounds = VisualTreeHelper.GetDescendantBounds(visual);
			var size = bounds.Size;
			size = new Size(Math.Floor(size.Width), Math.Floor(size.Height));
			return size;
		}

		/// <summary>
		/// Numbers the grid's columns 1, 2, 3 and onward as invariant-culture strings through
		/// ColumnAttr.Correct, then sets global storage, the name and the id.
		/// </summary>
		public static void SetupChromatgramSelector(DataGrid dataGrid, string id, string name) {
			var index = 1;
			foreach (var column in dataGrid.Columns) {
				var ind = index++;
				ColumnAttr.Correct(column, ind.ToString(CultureInfo.InvariantCulture));
			}
			dataGrid.SetStorage(StorageType.Global);
			dataGrid.SetName(name);
			dataGrid.SetId(id);
		}

		/// <summary>
		/// Reassigns the current ViewState, so the plot's setter runs again with an unchanged
		/// state.
		/// </summary>
		public static void Redraw(this ChromatogramPlot plot) {
			plot.ViewState = plot.ViewState;
		}

		/// <summary>
		/// Shows a red border overlay on the command and blinks its colour. The work is posted to
		/// the UI thread, and any exception inside it is logged rather than thrown.
		/// </summary>
		public static void Flash(this IAnalytic31Command command, bool twoStage) {
			GuiUtils.BeginInvoke(() => {
				try {
					var border = new Border() {
						VerticalAlignment = VerticalAlignment.Center,
						HorizontalAlignment = HorizontalAlignment.Center,
						BorderBrush = new SolidColorBrush(Colors.Red),
					};
					border.BorderThickness = new Thickness(3);
					// 37 units go through the attached Width and Height properties, so the border
					// follows Gui.Mult like other scaled sizes.
					SetWidth(border, 37.0);
					SetHeight(border, 37.0);
					// Both branches pick the same colours, so every run starts with transparent to
					// red.
					var from = twoStage ? Colors.Transparent : Colors.Transparent;
					var to = twoStage ? Colors.Red : Colors.Red;
					// One cycle takes 0.3 s out and 0.3 s back because of AutoReverse, so 15
					// repeats last about 9 s. With FillBehavior.Stop, the brush returns to its
					// base red when the animation ends.
					var colorAnimation = new ColorAnimation(from, to, new Duration(TimeSpan.FromSeconds(0.3)), FillBehavior.Stop) {
						AutoReverse = true,
					};
					Storyboard.SetTarget(colorAnimation, border);
					// Stores the command on the animation, because SbCompleted is a static handler
					// and must recover it from the timeline.
					SetCommand(colorAnimation, command);
					Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(Border.BorderBrush).(SolidColorBrush.Color)"));
					var sb = new Storyboard();
					sb.RepeatBehavior = new RepeatBehavior(15);
					sb.Children.Add(colorAnimation);
					// With twoStage, SbCompleted starts a second blink phase and clears the
					// overlay only after it. Otherwise the overlay is removed as soon as this
					// storyboard completes.
					if (twoStage) {
						sb.Completed += SbCompleted;
					} else {
						sb.Completed += (sender, args) => command.Overlay = null;
					}
					command.Overlay = border;
					sb.Begin();
				} catch (Exception ex) {
					StaticLog.Log(ex, true);
				}
			});
		}

		/// <summary>
		/// Runs the second phase of a two-stage flash on the same border, blinking from red to
		/// transparent for another 15 repeats, then clears the command's overlay. Any failure is
		/// logged.
		/// </summary>
		private static void SbCompleted(object sender, EventArgs e) {
			try {
				// In Completed, the sender is the storyboard's ClockGroup. Its Timeline is the
				// Storyboard, and its first child is the animation that Flash created and tagged
				// with the command.
				var animation = ((Storyboard)((ClockGroup)sender).Timeline).Children.First() as ColorAnimation;
				var border = Storyboard.GetTarget(animation) as Border;
				border.BorderThickness = new Thickness(3);
				border.CornerRadius = new CornerRadius(0.0);
				var command = GetCommand(animation);
				animation = new ColorAnimation(Colors.Red, Colors.Transparent, new Duration(TimeSpan.FromSeconds(0.3)), FillBehavior.Stop) {
					AutoReverse = true,
				};
				Storyboard.SetTarget(animation, border);
				Storyboard.SetTargetProperty(animation, new PropertyPath("(Border.BorderBrush).(SolidColorBrush.Color)"));
				var sb = new Storyboard() {
					RepeatBehavior = new RepeatBehavior(15),
					Children = { animation }
				};
				sb.Completed += (s, args) => command.Overlay = null;
				sb.Begin();
			} catch (Exception ex) {
				StaticLog.Log(ex, true);
			}
		}

		/// <summary>
		/// Removes the overlay at once. A running storyboard is not stopped, and its Completed
		/// handler sets Overlay to null again later.
		/// </summary>
		public static void StopFlash(this IAnalytic31Command command) {
			command.Overlay = null;
		}

		/// <summary>
		/// Attached storage for a command on any DependencyObject. Flash and SbCompleted use it to
		/// pass the command through an animation.
		/// </summary>
		public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
			"Command",
			typeof(IAnalytic31Command),
			typeof(UserControlClasses),
			new PropertyMetadata(null));

		public static void SetCommand(DependencyObject element, IAnalytic31Command value)
		{
			element.SetValue(CommandProperty, value);
		}

		public static IAnalytic31Command GetCommand(DependencyObject element)
		{
			return (IAnalytic31Command)element.GetValue(CommandProperty);
		}
	}
}
