/*
 * Restricts what a TextBox accepts by testing its text against a regular expression read from the
 * Pattern attached property. Setting Pattern hooks PreviewTextInput, which rejects a keystroke
 * before it lands. It also hooks TextChanged, which restores the last accepted text when a change
 * that bypasses typing, such as a paste, leaves text that does not match. PreviousValue holds that
 * last accepted text and is refreshed after every check.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Panel.UI.Behaviors
{
    public static class InputBehavior
    {
        #region Dependency Properties

        //---------------------------------------------------------
        public static readonly DependencyProperty PreviousValueProperty =
           DependencyProperty.RegisterAttached("PreviousValue", typeof(object), typeof(InputBehavior), new PropertyMetadata { CoerceValueCallback = null });

        public static void SetPreviousValue(TextBox element, Object value)
        {
            element.SetValue(PreviousValueProperty, value);
        }
        public static object GetPreviousValue(TextBox element)
        {
            return element.GetValue(PreviousValueProperty);
        }

        public static readonly DependencyProperty PatternProperty = DependencyProperty.RegisterAttached(
            "Pattern", typeof(InputType), typeof(InputBehavior), new FrameworkPropertyMetadata(InputType.Keyboard, InputTypeChanged));

        //---------------------------------------------------------

        #endregion

        private static void InputTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as TextBox;
            if (element == null)
                return;
            // Handlers are removed before being added, so repeated Pattern changes leave one
            // subscription each; the current text becomes the baseline to restore.
            element.PreviewTextInput -= TextInput;
            element.TextChanged -= TextChanged;
            element.PreviewTextInput += TextInput;
            element.TextChanged += TextChanged;
            element.SetValue(PreviousValueProperty, element.Text);

        }

        public static void SetPattern(TextBox textBox, InputType value)
        {
            textBox.SetValue(PatternProperty, value);
        }

        public static InputType GetPattern(TextBox textBox)
        {
            return (InputType)textBox.GetValue(PatternProperty);
        }



        private static void TextInput(object sender, TextCompositionEventArgs e)
        {
            var transformTextBox = sender as TextBox;
            if (transformTextBox == null) return;

            // Checks the current text with the typed characters put in place of the selection at
            // the caret.
            var source = transformTextBox.Text
                .Remove(transformTextBox.SelectionStart, transformTextBox.SelectionLength)
                .Insert(transformTextBox.SelectionStart, e.Text);
            // For text "1234" with start 1 and length 2 selected and "9" typed, the tested string
            // is "194"; setting Handled when it fails to match drops the keystroke.
            var isMatch = IsMatch(source, transformTextBox.GetValue(PatternProperty) as string);
            e.Handled = !isMatch;
        }

        private static void TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null) return;
            ProcessTextChanged(textBox, textBox.GetValue(PatternProperty) as string);
        }

        private static void ProcessTextChanged(TextBox textBox, string pattern)
        {
            if (textBox == null)
                return;

            // Text that does not match is replaced by the stored previous text; either way, the
            // text left in the box is then recorded as the new previous value.
            if (!IsMatch(textBox.Text, pattern))
                textBox.Text = Convert.ToString(textBox.GetValue(PreviousValueProperty));

            textBox.SetValue(PreviousValueProperty, textBox.Text);
        }

        /// <summary>
        /// A new Regex is built on each call, and IsMatch succeeds if the pattern matches anywhere
        /// in source unless the pattern itself is anchored.
        /// </summary>
        private static bool IsMatch(this string source, string pattern)
        {
            var regex = new Regex(pattern);
            return regex.IsMatch(source);
        }
    }
}
