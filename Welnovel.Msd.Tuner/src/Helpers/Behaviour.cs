/*
 * Attached properties that add input behaviour to WPF controls: digit-only text entry, pushing a
 * text binding to its source on a chosen key, bolding a selector's chosen item, stepping a number
 * in a text box with arrow keys or the mouse wheel, and mirroring a list box's selection into a
 * bound list. Most change callbacks attach or detach static event handlers on the element as the
 * value turns on or off. The handlers therefore hold no per-element state beyond what they store
 * on the element itself. The up/down feature keeps its state in the text box's Tag, and a mouse
 * press or any other key clears it.
 */
namespace Welnovel.Msd.Tuner.Helpers
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Collections;
    using System.Globalization;

    public static class Behaviour
    {
        #region IsDigitOnly Property

        /// <summary>
        /// Gets the IsDigitOnly property. This dependency property 
        /// indicates whether a text box only accept digit characters
        /// </summary>
        public static readonly DependencyProperty IsDigitOnlyProperty =
            DependencyProperty.RegisterAttached(
                "IsDigitOnly",
                typeof(bool),
                typeof(Behaviour),
                new UIPropertyMetadata(false, OnIsDigitOnlyChanged));

        /// <summary>
        /// Cancels the whole composed text if any character in it is not a digit. char.IsDigit
        /// accepts any Unicode decimal digit, not only 0-9.
        /// </summary>
        private static void BlockNonDigitCharacters(object sender, TextCompositionEventArgs e)
        {
            var text = e.Text;
            for (var i = 0; i < text.Length; i++)
                if (!char.IsDigit(text[i]))
                {
                    e.Handled = true;
                    return;
                }
        }

        private static void OnIsDigitOnlyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var inputElement = sender as IInputElement;
            if (inputElement == null)
                return;
            // A boxed bool reads through as bool?; anything else gives false and detaches.
            // Detaching a handler that was never attached does nothing.
            if ((e.NewValue as bool?).GetValueOrDefault())
                inputElement.PreviewTextInput += BlockNonDigitCharacters;
            else
                inputElement.PreviewTextInput -= BlockNonDigitCharacters;
        }

        /// <summary>
        /// Get the IsDigitOnly property value
        /// </summary>
        /// <param name="obj">The dependency object whose value is requested</param>
        /// <returns>The property value</returns>
        public static bool GetIsDigitOnly(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDigitOnlyProperty);
        }

        /// <summary>
        /// Set the IsDigitOnly property value
        /// </summary>
        /// <param name="obj">The dependency object whose value is to be set</param>
        /// <param name="value">The property value</param>
        public static void SetIsDigitOnly(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDigitOnlyProperty, value);
        }

        #endregion

        #region UpdateSourceByKeyUp Property

        /// <summary>
        /// Gets the <see cref="UpdateSourceByKeyUpProperty"/> property. This defines the dependency property which 
        /// forces UpdateSource on a certain binded element when the user presses a certain key
        /// </summary>
        public static readonly DependencyProperty UpdateSourceByKeyUpProperty =
            DependencyProperty.RegisterAttached(
                "UpdateSourceByKeyUp",
                typeof(Key),
                typeof(Behaviour),
                new UIPropertyMetadata(Key.None, OnUpdateSourceByKeyUpChanged));

        /// <summary>
        /// Only the configured key acts. It pushes the current Text binding to its source, trying
        /// TextBox first and then ComboBox, which matters when that binding would otherwise update
        /// only on focus loss. The key is marked handled only when a binding was found.
        /// </summary>
        private static void UpdateSourceByKeyUp(object sender, KeyEventArgs e)
        {
            var obj = sender as DependencyObject;
            if (obj == null)
                return;
            if (e.Key != GetUpdateSourceByKeyUp(obj))
                return;
            var expression = BindingOperations.GetBindingExpression(obj, TextBox.TextProperty)
                ?? BindingOperations.GetBindingExpression(obj, ComboBox.TextProperty);
            if (expression == null)
                return;
            expression.UpdateSource();
            e.Handled = true;
        }

        private static void OnUpdateSourceByKeyUpChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var inputElement = sender as IInputElement;
            if (inputElement == null)
                return;
            // Key.None is the off value and detaches the handler; any other key attaches it.
            if ((e.NewValue as Key? ?? Key.None) != Key.None)
                inputElement.PreviewKeyUp += UpdateSourceByKeyUp;
            else
                inputElement.PreviewKeyUp -= UpdateSourceByKeyUp;
        }

        /// <summary>
        /// Get the UpdateSourceByKeyUp property value
        /// </summary>
        /// <param name="obj">The dependency object whose value is requested</param>
        /// <returns>The property value</returns>
        public static Key GetUpdateSourceByKeyUp(DependencyObject obj)
        {
            return (Key)obj.GetValue(UpdateSourceByKeyUpProperty);
        }

        /// <summary>
        /// Set the UpdateSourceByKeyUp property value
        /// </summary>
        /// <param name="obj">The dependency object whose value is to be set</param>
        /// <param name="value">The property value</param>
        public static void SetUpdateSourceByKeyUp(DependencyObject obj, Key value)
        {
            obj.SetValue(UpdateSourceByKeyUpProperty, value);
        }

        #endregion

        #region ChoosenItem Property

        /// <summary>
        /// Gets the <see cref="ChoosenItemProperty"/> property. This defines the dependency property which 
        /// keeps the ChoosenItem property value of a selector
        /// </summary>
        public static readonly DependencyProperty ChoosenItemProperty =
            DependencyProperty.RegisterAttached(
                "ChoosenItem",
                typeof(object),
                typeof(Behaviour),
                new FrameworkPropertyMetadata(
                    default(object),
                    OnChoosenItemChanged));

        /// <summary>
        /// Yields true only for exactly two values that are equal by Equals: the container's data
        /// item and the selector's ChoosenItem. The trigger only reads it, so ConvertBack is not
        /// supported.
        /// </summary>
        [ValueConversion(typeof(object[]), typeof(bool))]
        class ChoosenItemToBooleanConverter : IMultiValueConverter
        {
            object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                return (values != null && values.Length == 2 && Equals(values[0], values[1]));
            }

            object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Marker type: a container style of this type means the bold trigger is already installed
        /// on the selector.
        /// </summary>
        class ChoosenItemStyle : Style
        {
        }

        private static void OnChoosenItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var selector = obj as Selector;
            if (selector == null)
                return;
            // The style is built once per selector. Later ChoosenItem changes reach the trigger
            // through its binding, so nothing is rebuilt.
            if (selector.ItemContainerStyle is ChoosenItemStyle)
                return;
            var multiBinding = new MultiBinding
            {
                Converter = new ChoosenItemToBooleanConverter()
            };
            // An empty Binding reads the container's own DataContext, which for a generated item
            // container is the data item.
            multiBinding.Bindings.Add(new Binding());
            multiBinding.Bindings.Add(new Binding
            {
                Source = selector,
                Path = new PropertyPath(ChoosenItemProperty)
            });
            var dataTrigger = new DataTrigger
            {
                Binding = multiBinding,
                Value = true
            };
            dataTrigger.Setters.Add(new Setter(TextElement.FontWeightProperty, FontWeights.Bold));
            // Wraps the existing container style, so its setters still apply and only the bold
            // trigger is added.
            var style = new ChoosenItemStyle
            {
                BasedOn = selector.ItemContainerStyle
            };
            // WPF requires the BasedOn style's TargetType to be assignable from this style's
            // TargetType, so the base type is copied to match.
            if (style.BasedOn != null)
                style.TargetType = style.BasedOn.TargetType;
            style.Triggers.Add(dataTrigger);
            selector.ItemContainerStyle = style;
        }

        /// <summary>
        /// Get the ChoosenItem property value
        /// </summary>
        /// <param name="obj">The dependency object whose value is requested</param>
        /// <returns>The property value</returns>
        public static object GetChoosenItem(DependencyObject obj)
        {
            return obj.GetValue(ChoosenItemProperty);
        }

        /// <summary>
        /// Set the ChoosenItem property value
        /// </summary>
        /// <param name="obj">The dependency object whose value is to be set</param>
        /// <param name="value">The property value</param>
        public static void SetChoosenItem(DependencyObject obj, object value)
        {
            obj.SetValue(ChoosenItemProperty, value);
        }

        #endregion

        #region UpDownTextBox Property

        /// <summary>
        /// Get the UpDownTextBox property value
        /// </summary>
        /// <param name="obj">The dependency object whose value is requested</param>
        /// <returns>The property value</returns>
        public static bool GetUpDownTextBox(DependencyObject obj)
        {
            return (bool)obj.GetValue(UpDownTextBoxProperty);
        }

        /// <summary>
        /// Set the UpDownTextBox property value
        /// </summary>
        /// <param name="obj">The dependency object whose value is to be set</param>
        /// <param name="value">The property value</param>
        public static void SetUpDownTextBox(DependencyObject obj, bool value)
        {
            obj.SetValue(UpDownTextBoxProperty, value);
        }

        /// <summary>
        /// Shared by the wheel and key handlers: a positive sign steps up, a negative one steps
        /// down, and 0 restores the text captured at the first step. It acts only on a focused
        /// TextBox and returns whether it acted, so callers mark the event handled only then. The
        /// first step stores an UpDownState in Tag, which fixes the text, caret and step size until
        /// Tag is cleared.
        /// </summary>
        private static bool UpDownTextBoxEventHandler(object sender, int sign)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return false;
            if (!textBox.IsFocused)
                return false;
            var upDownState = textBox.Tag as UpDownState;
            if (upDownState == null)
                textBox.Tag = upDownState = new UpDownState(textBox.Text, textBox.CaretIndex);
            // The caret goes back to its first-step position after each change, so repeated steps
            // keep the same place.
            textBox.Text = sign == 0 ? upDownState.Text : upDownState.Increment(textBox.Text, sign);
            textBox.CaretIndex = upDownState.CaretIndex;
            return true;
        }

        /// <summary>
        /// Immutable snapshot from the first step: the original text, the caret index, and a step
        /// size of 10^n chosen from the caret position.
        /// </summary>
        class UpDownState
        {
            public readonly string Text;
            public readonly int CaretIndex;

            private readonly double _delta;

            static CultureInfo CultureInfo { get { return CultureInfo.CurrentCulture; } }

            static string DecimalSeparator { get { return CultureInfo.NumberFormat.NumberDecimalSeparator; } }

            /// <summary>
            /// Splits a number into integer, decimals and exponent texts. The exponent follows the
            /// last 'E' or 'e', and the decimals follow the first current-culture decimal
            /// separator. A separator at index 0, or none at all, leaves everything in the integer
            /// part. Example with '.' as separator: '-12.345e2' gives ('-12', '345', '2').
            /// </summary>
            static Tuple<string, string, string> SplitNumber(string text)
            {
                var indexOf = text.LastIndexOfAny(new[] { 'E', 'e' });
                var exponent = string.Empty;
                if (indexOf >= 0)
                {
                    exponent = text.Substring(indexOf + 1);
                    text = text.Substring(0, indexOf);
                }
                indexOf = text.IndexOf(DecimalSeparator, StringComparison.Ordinal);
                var integer = indexOf <= 0 ? text : text.Substring(0, indexOf);
                var decimals = indexOf <= 0 ? string.Empty : text.Substring(indexOf + 1);
                return Tuple.Create(integer, decimals, exponent);
            }

            /// <summary>
            /// Gives the power of ten of the digit just left of the caret, plus the exponent,
            /// counting digits only so a sign is ignored. Example '123.45': caret 1 skips to '23',
            /// which is 2 digits, so the step is 100. Caret 5 lands one place into the decimals and
            /// takes '4', giving -1 and a step of 0.1. Caret 3 or 4 gives 0, a step of 1. An
            /// unparseable exponent counts as 0.
            /// </summary>
            static int CalcPower10(string text, int caretIndex)
            {
                var splitNumber = SplitNumber(text);
                int exponent;
                int.TryParse(splitNumber.Item3, out exponent);
                if (caretIndex <= splitNumber.Item1.Length)
                    return splitNumber.Item1.Skip(caretIndex).Count(char.IsDigit) + exponent;
                // The + 1 steps over the separator, or over the 'e' further on, so caretIndex
                // becomes an offset inside the next part.
                caretIndex -= splitNumber.Item1.Length + 1;
                if (caretIndex <= splitNumber.Item2.Length)
                    return -splitNumber.Item2.Take(caretIndex).Count(char.IsDigit) + exponent;
                caretIndex -= splitNumber.Item2.Length + 1;
                return caretIndex <= splitNumber.Item3.Length ? exponent : 0;
            }

            /// <summary>
            /// Returns the text unchanged for sign 0, empty text, or text that doesn't parse as a
            /// double in the current culture. Only the sign of sign matters, so a wheel delta of
            /// 120 is one step. Example: '120' with caret 2 has a step of 10, and Up gives '130'.
            /// </summary>
            public string Increment(string text, int sign)
            {
                if (sign == 0 || string.IsNullOrEmpty(text))
                    return text;

                double number;
                return !double.TryParse(text, out number)
                    ? text
                    : (number + Math.Sign(sign) * _delta).ToString(CultureInfo);
            }

            public UpDownState(string text, int caretIndex)
            {
                Text = text;
                CaretIndex = caretIndex;

                _delta = Math.Pow(10, CalcPower10(text, caretIndex));
            }
        }

        /// <summary>
        /// Any mouse press drops the stored state, so the next step reads the caret and text
        /// afresh.
        /// </summary>
        private static void OnUpDownTextBoxMouseDown(object sender, MouseButtonEventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;
            if (frameworkElement != null)
                frameworkElement.Tag = null;
        }

        /// <summary>
        /// e.Delta is passed as the sign, so its magnitude is ignored.
        /// </summary>
        private static void OnUpDownTextBoxMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (UpDownTextBoxEventHandler(sender, e.Delta)) e.Handled = true;
        }

        private static void OnUpDownTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            int sign;
            switch (e.Key)
            {
                case Key.Up:
                    sign = +1;
                    break;
                case Key.Down:
                    sign = -1;
                    break;
                case Key.Escape:
                    sign = 0;
                    break;
                // Any other key clears the state (the null args are never read there) and is left
                // for the text box.
                default:
                    OnUpDownTextBoxMouseDown(sender, null);
                    return;
            }
            if (UpDownTextBoxEventHandler(sender, sign)) e.Handled = true;
        }

        private static void OnUpDownTextBoxChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var uiElement = sender as UIElement;
            if (uiElement == null)
                return;
            // All three handlers are attached or detached together. The behaviour takes over the
            // text box's Tag.
            if ((args.NewValue as bool?).GetValueOrDefault())
            {
                uiElement.PreviewMouseDown += OnUpDownTextBoxMouseDown;
                uiElement.PreviewMouseWheel += OnUpDownTextBoxMouseWheel;
                uiElement.PreviewKeyDown += OnUpDownTextBoxKeyDown;
            }
            else
            {
                uiElement.PreviewMouseDown -= OnUpDownTextBoxMouseDown;
                uiElement.PreviewMouseWheel -= OnUpDownTextBoxMouseWheel;
                uiElement.PreviewKeyDown -= OnUpDownTextBoxKeyDown;
            }
        }

        /// <summary>
        /// Gets the <see cref="UpDownTextBoxProperty"/> property. This defines the dependency property which 
        /// enable up/down feature for a TextBox
        /// </summary>
        public static readonly DependencyProperty UpDownTextBoxProperty =
            DependencyProperty.RegisterAttached(
                "UpDownTextBox",
                typeof(bool),
                typeof(Behaviour),
                new UIPropertyMetadata(false, OnUpDownTextBoxChanged));
        #endregion

        #region SelectedItems Property

        /// <summary>
        /// Makes target hold the items of source, compared by Equals. It first removes, from the
        /// end backwards so RemoveAt indices stay valid, every item absent from source, then
        /// appends the missing ones. Example: [a, b, c] with source [c, d] gives [c, d]. A null
        /// list does nothing.
        /// </summary>
        private static void ReplaceFrom(this IList target, IList source)
        {
            if (target == null || source == null) return;
            for (var n = target.Count - 1; n >= 0; --n)
                if (!source.Contains(target[n])) target.RemoveAt(n);
            foreach (var item in source)
                if (!target.Contains(item)) target.Add(item);
        }

        private static void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox == null)
                return;
            ReplaceFrom(GetSelectedItems(listBox), listBox.SelectedItems);
        }

        private static void OnSelectedItemsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox == null)
                return;
            var list = e.NewValue as IList;
            if (list != null)
            {
                // Detached while the bound list is copied into the selection. Each selected item
                // raises SelectionChanged, which would otherwise write the half-built selection
                // back into that same list. Detaching also keeps the handler from being attached
                // twice.
                listBox.SelectionChanged -= SelectionChanged;
                ReplaceFrom(listBox.SelectedItems, list);
                listBox.SelectionChanged += SelectionChanged;
                return;
            }
            // A null or non-list value stops the syncing and leaves the selection as is. Only
            // selection changes are mirrored; edits to the list's contents are not read back.
            listBox.SelectionChanged -= SelectionChanged;
        }

        /// <summary>
        /// Gets the <see cref="SelectedItemsProperty"/> property. This defines the dependency property which 
        /// keeps the SelectedItems property value of a multi-selection listbox
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.RegisterAttached("SelectedItems", typeof(IList), typeof(Behaviour),
                new UIPropertyMetadata(null, OnSelectedItemsChanged));

        /// <summary>
        /// Get the SelectedItems property value
        /// </summary>
        /// <param name="obj">The dependency object whose value is requested</param>
        /// <returns>The property value</returns>
        public static IList GetSelectedItems(DependencyObject obj)
        {
            return (IList)obj.GetValue(SelectedItemsProperty);
        }

        /// <summary>
        /// Set the SelectedItems property value
        /// </summary>
        /// <param name="obj">The dependency object whose value is to be set</param>
        /// <param name="value">The property value</param>
        public static void SetSelectedItems(DependencyObject obj, IList value)
        {
            obj.SetValue(SelectedItemsProperty, value);
        }

        #endregion
    }
}
