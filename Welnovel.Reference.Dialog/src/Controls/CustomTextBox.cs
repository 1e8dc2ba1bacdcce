/*
 * Generic WPF text box that keeps a typed Value dependency property in step with its text. Typed
 * input is first filtered by an optional regex. Each text change is then parsed by the subclass's
 * TryParse: on success the result goes to Value and the text is remembered as valid, and on
 * failure the last valid text is put back. A change to Value writes formatted text only when it
 * differs from the current text, which stops the two directions from feeding each other endlessly.
 * On load and on losing focus, text that does not parse is replaced by the formatted Value.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Reference.Helpers;

namespace Welnovel.Reference.Dialog.Controls
{
	/// <summary>
	/// Базовый текстбокс для вызова контроля корректности числового ввода.
	/// </summary>
	public abstract class CustomTextBox<T> : TextBox
	{
		private readonly Regex _regex;
		/// <summary>
		/// Last text that parsed; restored whenever an edit fails to parse.
		/// </summary>
		private string _validText;
		/// <summary>
		/// Inherits lets the value flow to descendant elements, and two-way binding by default
		/// sends parsed edits back to the bound source.
		/// </summary>
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
			typeof(T), typeof(CustomTextBox<T>),
			new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

		protected CustomTextBox(string regexPattern = null)
		{
			if (!string.IsNullOrEmpty(regexPattern))
			{
				_regex = new Regex(regexPattern);
			}
			_validText = ToString(Value);
			Loaded += OnTextboxLoaded;
		}

		public T Value
		{
			get { return (T)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		protected abstract bool TryParse(out T val);

		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			if (_regex != null && !_regex.IsMatch(e.Text))
			{
				e.Handled = true;
				return;
			}
			base.OnPreviewTextInput(e);
		}

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			// Empty text is accepted without parsing, so Value keeps its previous value.
			if (string.IsNullOrEmpty(Text))
			{
				base.OnTextChanged(e);
				return;
			}
			T val;
			if (!TryParse(out val))
			{
				var index = CaretIndex;
				Text = _validText;
				// The caret moves back one position, never below zero, after the rejected text is
				// restored.
				CaretIndex = (index > 0 ? index - 1 : 0);
				e.Handled = true;
				return;
			}
			Value = val;
			_validText = Text;
			base.OnTextChanged(e);
		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			ValidateText();
			base.OnLostFocus(e);
		}

		protected virtual string ToString(T value)
		{
			if (value != null)
			{
				return value.ToString();
			}
			return null;
		}

		private void ValidateText()
		{
			T val;
			if (!TryParse(out val))
			{
				Text = ToString(Value);
			}
		}

		private void OnTextboxLoaded(object sender, RoutedEventArgs e)
		{
			ValidateText();
		}

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var textBox = (CustomTextBox<T>)d;
			if (!Equals(e.NewValue, e.OldValue))
			{
				var message = textBox.ToString((T)e.NewValue);
				if (!string.Equals(message, textBox.Text))
				{
					textBox.Text = message;
				}
			}
		}
	}
}
