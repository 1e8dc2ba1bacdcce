using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnovel.Panel.Scheduler.UI.UserControls;

/// <summary>
/// Attached behaviour that restricts a TextBox to text matching a regular expression, restoring the
/// last valid text otherwise.
/// </summary>
internal static class InputBehavior
{
	public static readonly DependencyProperty PreviousValueProperty = DependencyProperty.RegisterAttached("PreviousValue", typeof(object), typeof(InputBehavior), new PropertyMetadata(null));

	public static readonly DependencyProperty PatternProperty = DependencyProperty.RegisterAttached("Pattern", typeof(string), typeof(InputBehavior), new FrameworkPropertyMetadata(string.Empty, InputTypeChanged));

	/// <summary>
	/// Устанавливает значения для <see cref="T:System.Windows.Controls.TextBox" />.
	/// </summary>
	/// <param name="element">Источник.</param>
	/// <param name="value">Value.</param>
	public static void SetPreviousValue(TextBox element, object value)
	{
		element.SetValue(PreviousValueProperty, value);
	}

	/// <summary>
	/// Получает значения из <see cref="T:System.Windows.Controls.TextBox" />.
	/// </summary>
	/// <param name="element">Источник.</param>
	/// <returns>Результат.</returns>
	public static object GetPreviousValue(TextBox element)
	{
		return element.GetValue(PreviousValueProperty);
	}

	/// <summary>
	/// Handlers are removed before adding so that changing the pattern does not subscribe twice.
	/// </summary>
	private static void InputTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (!(d is TextBox textBox))
		{
			return;
		}
		textBox.PreviewTextInput -= TextInput;
		textBox.TextChanged -= TextChanged;
		textBox.PreviewTextInput += TextInput;
		textBox.TextChanged += TextChanged;
		// The current text becomes the fallback, even if it does not match the new pattern.
		textBox.SetValue(PreviousValueProperty, textBox.Text);
	}

	/// <summary>
	/// Устанавливает паттерн <see cref="T:System.Windows.Controls.TextBox" />.
	/// </summary>
	/// <param name="textBox">Источник.</param>
	/// <param name="value">Значения.</param>
	public static void SetPattern(TextBox textBox, string value)
	{
		textBox.SetValue(PatternProperty, value);
	}

	/// <summary>
	/// Получает патерн из <see cref="T:System.Windows.Controls.TextBox" />.
	/// </summary>
	/// <param name="textBox">Источник.</param>
	/// <returns>Результат.</returns>
	public static string GetPattern(TextBox textBox)
	{
		return (string)textBox.GetValue(PatternProperty);
	}

	private static void TextInput(object sender, TextCompositionEventArgs e)
	{
		if (sender is TextBox textBox)
		{
			// Typed input is rejected when the text with the new characters put in place of the
			// selection at the caret would not match.
			var source = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength)
			                         .Insert(textBox.SelectionStart, e.Text);
			e.Handled = !source.IsMatch(textBox.GetValue(PatternProperty) as string);
		}
	}

	/// <summary>
	/// Catches pastes and programmatic changes that bypass PreviewTextInput.
	/// </summary>
	private static void TextChanged(object sender, TextChangedEventArgs e)
	{
		if (sender is TextBox textBox)
		{
			ProcessTextChanged(textBox, textBox.GetValue(PatternProperty) as string);
		}
	}

	private static void ProcessTextChanged(TextBox textBox, string pattern)
	{
		if (textBox == null)
		{
			return;
		}
		if (!textBox.Text.IsMatch(pattern))
		{
			// Assigning Text raises TextChanged again; the restored text then becomes the stored
			// previous value.
			textBox.Text = Convert.ToString(textBox.GetValue(PreviousValueProperty));
		}
		textBox.SetValue(PreviousValueProperty, textBox.Text);
	}

	private static bool IsMatch(this string source, string pattern)
	{
		// A new Regex is built on every call; a null pattern throws, and an empty pattern matches
		// any text.
		Regex regex = new Regex(pattern);
		return regex.IsMatch(source);
	}
}
