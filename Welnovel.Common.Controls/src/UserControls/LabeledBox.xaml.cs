/*
 * Shows a caption plus one editor chosen for an untyped Value, and exposes the editor through the
 * notifying ContentControl property. SetupContentControl picks a read-only bordered TextBlock when
 * IsReadOnly is set. Otherwise it picks a string, int, double, enum or delta editor by ValueType,
 * or in Auto mode by the runtime type of the value. It then binds the editor's value two-way to
 * Value. Editors are created lazily and reused. Their IsEnabled follows IsCheckable and IsChecked
 * through CheckableBoolConverter, and the border and text brushes follow IsChecked through the
 * converters below.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Controls.Common.UserControls
{	
	public partial class LabeledBox : INotifyPropertyChanged
	{
		public LabeledBox()
		{
			InitializeComponent();
		}

		#region FrameWorkElement

		private FrameworkElement _border;

		/// <summary>
		/// Creating the border also assigns TextBlock, so TextBlock stays null until Border has
		/// been read once.
		/// </summary>
		public FrameworkElement Border { get { return _border ?? (_border = CreateFrameWorkElement()); } }
		public TextBlock TextBlock { get; private set; }

		private FrameworkElement CreateFrameWorkElement()
		{
			Border border = new Border();

			// BoolToThickness inverts for any non-null parameter, so HideBorder false gives
			// thickness 1 and true gives 0.
			var binding = new Binding("HideBorder") { Source = this, Converter = BoolToThickness.Instance, ConverterParameter = "invert" };
			BindingOperations.SetBinding(border, System.Windows.Controls.Border.BorderThicknessProperty, binding);

			var converter = IsCheckedToBrush.Instance;
			// IsChecked true gives a LightBlue border and false gives LightGray; the text below
			// turns Black or Gray the same way.
			binding = new Binding("IsChecked") { Source = this, Converter = converter, ConverterParameter = CheckedConvertType.BorderBrush };
			BindingOperations.SetBinding(border, System.Windows.Controls.Border.BorderBrushProperty, binding);

			var textBlock = new TextBlock() { Margin = new Thickness(2) };

			binding = new Binding("IsChecked") { Source = this, Converter = converter, ConverterParameter = CheckedConvertType.ForegroundBrush };
			BindingOperations.SetBinding(textBlock, TextBlock.ForegroundProperty, binding);

			TextBlock = textBlock;
			border.Child = textBlock;

			return border;
		}

		#endregion

		#region TextBox

		/// <summary>
		/// Each editor is built on first use and kept, so switching ValueType back re-binds the
		/// same instance instead of creating a new one.
		/// </summary>
		private SpecialTextBox _textBox;
		private DoubleTextBox _doubleTextBox;
		private IntTextBox _intTextBox;
		private EnumComboBox _enumComboBox;
		private DeltaValueTextBox _deltaValueTextBox;

		public SpecialTextBox TextBox { get { return _textBox ?? (_textBox = new SpecialTextBox()); } }
		public DoubleTextBox DoubleTextBox { get { return _doubleTextBox ?? (_doubleTextBox = new DoubleTextBox()); } }
		public IntTextBox IntTextBox { get { return _intTextBox ?? (_intTextBox = new IntTextBox()); } }
		public EnumComboBox EnumComboBox { get { return _enumComboBox ?? (_enumComboBox = new EnumComboBox()); } }
		public DeltaValueTextBox DeltaValueTextBox { get { return _deltaValueTextBox ?? (_deltaValueTextBox = new DeltaValueTextBox()); } }

		#endregion

		#region DependencyProperties

		#region Text

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(LabeledBox), new PropertyMetadata(null));

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		#endregion

		#region Value

		/// <summary>
		/// Two-way by default, so values edited in the inner editor flow out to whatever is bound
		/// to Value.
		/// </summary>
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof (object), typeof (LabeledBox),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					ValueChanged));

		/// <summary>
		/// Only the first value change builds the editor, because SetupContentControl returns early
		/// once ContentControl is set; later values flow through the existing binding, except in
		/// Auto mode, where a change away from null rebuilds the editor for the new type.
		/// </summary>
		private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var box = (LabeledBox)d;
			// Example in Auto mode: Value starts null and a text box is shown; Value set to 5 has
			// OldValue null, forces a rebuild, and switches to IntTextBox; a later change from 5
			// to 7 is not forced and returns early.
			box.SetupContentControl(e.NewValue, box.ValueType == LabeledTextBoxValueType.Auto && e.OldValue == null);
		}

		public object Value
		{
			get { return GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		#endregion

		#region Delta

		/// <summary>
		/// Read only by the DeltaValue editor, which binds its own Delta to this.
		/// </summary>
		public static readonly DependencyProperty DeltaProperty =
			DependencyProperty.Register("Delta", typeof (double), typeof (LabeledBox),
			                            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public double Delta
		{
			get { return (double)GetValue(DeltaProperty); }
			set { SetValue(DeltaProperty, value); }
		}

		#endregion

		#region IsChecked

		public static readonly DependencyProperty IsCheckedProperty =
			DependencyProperty.Register("IsChecked", typeof (bool), typeof (LabeledBox),
			                            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public bool IsChecked
		{
			get { return (bool)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		#endregion

		#region IsCheckable

		/// <summary>
		/// When false, the editor stays enabled whatever IsChecked is.
		/// </summary>
		public static readonly DependencyProperty IsCheckableProperty =
			DependencyProperty.Register("IsCheckable", typeof (bool), typeof (LabeledBox), new PropertyMetadata(false));

		public bool IsCheckable
		{
			get { return (bool)GetValue(IsCheckableProperty); }
			set { SetValue(IsCheckableProperty, value); }
		}

		#endregion

		#region IsReadOnly

		public static readonly DependencyProperty IsReadOnlyProperty =
			DependencyProperty.Register("IsReadOnly", typeof (bool), typeof (LabeledBox), new PropertyMetadata(false, IsReadOnlyChanged));

		/// <summary>
		/// Forced, because the early return in SetupContentControl would otherwise keep the old
		/// editor after switching into or out of read-only mode.
		/// </summary>
		private static void IsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((LabeledBox)d).SetupContentControl(((LabeledBox)d).Value, true);
		}

		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		#endregion

		#region ViewType

		/// <summary>
		/// Changing it triggers no rebuild; ValueTypeConverter below maps its values to row and
		/// column indices.
		/// </summary>
		public static readonly DependencyProperty ViewTypeProperty =
			DependencyProperty.Register("ViewType", typeof (LabeledViewType), typeof (LabeledBox), new PropertyMetadata(LabeledViewType.Vertical));

		public LabeledViewType ViewType
		{
			get { return (LabeledViewType)GetValue(ViewTypeProperty); }
			set { SetValue(ViewTypeProperty, value); }
		}

		#endregion

		#region HideBorder

		public static readonly DependencyProperty HideBorderProperty =
			DependencyProperty.Register("HideBorder", typeof (bool), typeof (LabeledBox), new PropertyMetadata(false));

		public bool HideBorder
		{
			get { return (bool)GetValue(HideBorderProperty); }
			set { SetValue(HideBorderProperty, value); }
		}

		#endregion

		#region CaptionFontWeight

		public static readonly DependencyProperty CaptionFontWeightProperty =
			DependencyProperty.Register("CaptionFontWeight", typeof (FontWeight), typeof (LabeledBox),
			                            new PropertyMetadata(default(FontWeight)));

		public FontWeight CaptionFontWeight
		{
			get { return (FontWeight)GetValue(CaptionFontWeightProperty); }
			set { SetValue(CaptionFontWeightProperty, value); }
		}

		#endregion

		#endregion

		#region  Binding

		private LabeledTextBoxValueType _valueType;
		public LabeledTextBoxValueType ValueType
		{
			get { return _valueType; }
			set
			{
				_valueType = value;
				// Clearing first defeats the early return in SetupContentControl, so the editor is
				// rebuilt for the new type; listeners briefly see null.
				ContentControl = null;
				// Passing the current Value lets Auto mode pick the editor for its runtime type.
				SetupContentControl(Value);
				OnPropertyChanged("ValueType");
			}
		}

		private void SetupEnebaledBinding(FrameworkElement control)
		{
			// CheckableBoolConverter reads its inputs by index, so IsCheckable must be added first
			// and IsChecked second.
			var multiValueBinding = new MultiBinding { Converter = CheckableBoolConverter.Instance };
			multiValueBinding.Bindings.Add(new Binding("IsCheckable") { Source = this });
			multiValueBinding.Bindings.Add(new Binding("IsChecked") { Source = this });
			BindingOperations.SetBinding(control, IsEnabledProperty, multiValueBinding);
		}

		private void SetupContentControl(object value, bool force = false)
		{
			// Once an editor exists, only a forced call replaces it; unforced calls keep the
			// current editor and its bindings.
			if(_contentControl != null && !force)
				return;			

			// PropertyChanged pushes each keystroke into Value at once; a TextBox Text binding
			// would otherwise update only on focus loss.
			var valueBinding = new Binding("Value") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };

			FrameworkElement result = null;
			var auto = ValueType == LabeledTextBoxValueType.Auto;

			// Read-only mode wins over every ValueType; the text is bound through a converter and
			// no editor is shown.
			if(IsReadOnly)
			{
				// Border is read first because reading it is what creates TextBlock for the
				// binding below.
				result = Border;
				var textBlockBinding = new Binding("Value") { Source = this, Converter = Converters.TextBlockConverter };
				BindingOperations.SetBinding(TextBlock, TextBlock.TextProperty, textBlockBinding);
			}
			else if(ValueType == LabeledTextBoxValueType.String || auto && (value is string || value == null))
			{
				result = TextBox;
				BindingOperations.SetBinding(result, System.Windows.Controls.TextBox.TextProperty, valueBinding);
			}
			else if(ValueType == LabeledTextBoxValueType.Int || auto && value is int)
			{
				result = IntTextBox;
				BindingOperations.SetBinding(result, IntTextBox.ValueProperty, valueBinding);
			}
			else if(ValueType == LabeledTextBoxValueType.Double || auto && value is double)
			{
				result = DoubleTextBox;
				BindingOperations.SetBinding(result, DoubleTextBox.ValueProperty, valueBinding);
			}
			else if(ValueType == LabeledTextBoxValueType.Enum || auto && value is Enum)
			{
				result = EnumComboBox;
				BindingOperations.SetBinding(result, EnumComboBox.SelectedValueProperty, valueBinding);
			}
			else if(ValueType == LabeledTextBoxValueType.DeltaValue)
			{
				result = DeltaValueTextBox;
				BindingOperations.SetBinding(result, DeltaValueTextBox.ValueProperty, valueBinding);

				var deltaBinding = new Binding("Delta") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
				BindingOperations.SetBinding(result, DeltaValueTextBox.DeltaProperty, deltaBinding);
			}

			// If no branch matches, result is null here, e.g. an Auto value of an unmatched type
			// such as bool; no editor is shown then.
			if(result != null)
				SetupEnebaledBinding(result);
			// Set even when null, so PropertyChanged fires and the view drops any previous editor.
			ContentControl = result;
		}

		private object _contentControl;

		public object ContentControl
		{
			get { return _contentControl; }
			set
			{
				_contentControl = value;
				OnPropertyChanged("ContentControl");
			}
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null) 
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		private void TextBlockPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Toggling IsChecked recolours the border and text and switches the editor's
			// IsEnabled.
			if (IsCheckable)
				IsChecked = !IsChecked;			
		}		
	}

	/// <summary>
	/// Computes !IsCheckable || IsChecked: a non-checkable box is enabled, and a checkable one is
	/// enabled only while checked. Null input, unset input, fewer than two values or non-bool
	/// values give Binding.DoNothing, which leaves IsEnabled unchanged.
	/// </summary>
	public class CheckableBoolConverter : IMultiValueConverter
	{
		private static CheckableBoolConverter _instance;
		public static CheckableBoolConverter Instance { get { return _instance ?? (_instance = new CheckableBoolConverter()); } }
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				if (values == null)
					return Binding.DoNothing;

				if (values.Any(a => a == DependencyProperty.UnsetValue))
					return Binding.DoNothing;

				if (values.Count() < 2)
					return Binding.DoNothing;

				var isCheckable = (bool)values[0];
				var isChecked = (bool)values[1];

				return !isCheckable || isChecked;
			}
			catch (Exception)
			{
				return Binding.DoNothing;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			return new[] { Binding.DoNothing };
		}
	}

    /// <summary>
    /// Places the caption by grid index: for Vertical, Row gives 1 and Column gives 0; for any
    /// other view type they are swapped; any other parameter gives 0. The casts throw on a null or
    /// wrongly typed parameter.
    /// </summary>
    public class ValueTypeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            ValueTypeConverterParam type = (ValueTypeConverterParam)parameter;
            LabeledViewType t = ((LabeledViewType)value);
            switch (type)
            {
                case ValueTypeConverterParam.Row:
                    return t == LabeledViewType.Vertical ? 1 : 0;
                case ValueTypeConverterParam.Column:
                    return t == LabeledViewType.Vertical ? 0 : 1;
                default:
                    return 0;
            }
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	class IsCheckedToBrush : IValueConverter
	{
		private static IsCheckedToBrush _instance;
		public static IsCheckedToBrush Instance { get { return _instance ?? (_instance = new IsCheckedToBrush()); } }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{		
			var val = (bool)value;

			// Only BorderBrush and ForegroundBrush are handled; any other parameter throws.
			switch ((CheckedConvertType)parameter)
			{
				case CheckedConvertType.BorderBrush:
					return val ? Brushes.LightBlue : Brushes.LightGray;
				case CheckedConvertType.ForegroundBrush:
					return val ? Brushes.Black : Brushes.Gray;
				default:
					throw new Exception("IsCheckedToBrush не задан обязательный параметр (object parameter) ");
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	class BoolToThickness : IValueConverter
	{
		private static BoolToThickness _instance;
		public static BoolToThickness Instance { get { return _instance ?? (_instance = new BoolToThickness()); } }

		readonly Thickness zeroThickness = new Thickness(0.0);
		readonly Thickness normalThickness = new Thickness(1.0);

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var val = (bool)value;

			// Any non-null parameter inverts the input; its content, such as "invert", is not
			// read.
			if (parameter != null)			
				val = !val;
			return val ? normalThickness : zeroThickness;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
