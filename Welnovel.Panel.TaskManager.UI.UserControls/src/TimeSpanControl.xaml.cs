/*
 * Edits a time of day as hour, minute and second fields kept in step with a two-way TimeSpan
 * property. Changing any field clamps all three to clock ranges and rebuilds TimeSpan, and
 * changing TimeSpan splits it back into the fields. The up and down buttons step whichever field
 * has focus. InputBehavior, attached through its Pattern property, blocks typed text that fails a
 * regex and reverts any other change that fails it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Welnovel.Panel.TaskManager.UI.UserControls
{
	public partial class TimeSpanControl
	{
		private enum SelectedItem
		{
			Hours,
			Minutes,
			Seconds
		}

		/// <summary>
		/// The defaults of 8, 0 and 0 agree with TimeSpan's default of eight hours.
		/// </summary>
		public static readonly DependencyProperty HoursProperty =
			DependencyProperty.Register("Hours", typeof (int), typeof (TimeSpanControl),
			                            new FrameworkPropertyMetadata(8, TimeChanged));

		public static readonly DependencyProperty MinutesProperty =
			DependencyProperty.Register("Minutes", typeof (int), typeof (TimeSpanControl),
			                            new FrameworkPropertyMetadata(0, TimeChanged));

		public static readonly DependencyProperty SecondsProperty =
			DependencyProperty.Register("Seconds", typeof (int), typeof (TimeSpanControl),
			                            new FrameworkPropertyMetadata(0, TimeChanged));

		public static readonly DependencyProperty TimeSpanProperty =
			DependencyProperty.Register("TimeSpan", typeof (TimeSpan), typeof (TimeSpanControl),
			                            new FrameworkPropertyMetadata(new TimeSpan(8, 0, 0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
			                                                          TimeSpanChanged));

		public TimeSpanControl()
		{
			InitializeComponent();
		}

		private static void TimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c = d as TimeSpanControl;
			if (c == null) return;

			// Values are clamped, not wrapped: stepping Minutes up from 59 gives 60, which is set
			// back to 59, and stepping Hours down from 0 stays at 0. Setting a clamped value
			// re-enters this callback, which then finds every field in range.
			c.Hours = ToRange(c.Hours, 0, 23);
			c.Minutes = ToRange(c.Minutes, 0, 59);
			c.Seconds = ToRange(c.Seconds, 0, 59);

			// This write runs TimeSpanChanged, which assigns the same three fields back and so
			// raises no further change.
			c.TimeSpan = new TimeSpan(c.Hours, c.Minutes, c.Seconds);
		}

		public int Hours
		{
			get { return (int) GetValue(HoursProperty); }
			set { SetValue(HoursProperty, value); }
		}

		public int Minutes
		{
			get { return (int) GetValue(MinutesProperty); }
			set { SetValue(MinutesProperty, value); }
		}

		public int Seconds
		{
			get { return (int) GetValue(SecondsProperty); }
			set { SetValue(SecondsProperty, value); }
		}

		private static void TimeSpanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c = d as TimeSpanControl;
			if (c == null) return;
			var value = (TimeSpan) e.NewValue;

			// Each assignment that changes a field runs TimeChanged, which writes back a TimeSpan
			// built from the fields so far. TimeSpan therefore passes through mixed values, such
			// as new hours with old minutes, before the last assignment settles it. Negative parts
			// are clamped, so an incoming minus 1:30:00 ends as 0:00:00.
			c.Hours = value.Hours;
			c.Minutes = value.Minutes;
			c.Seconds = value.Seconds;
		}

		public TimeSpan TimeSpan
		{
			get { return (TimeSpan) GetValue(TimeSpanProperty); }
			set { SetValue(TimeSpanProperty, value); }
		}

		private static int ToRange(int value, int min, int max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		private void UpClick(object sender, RoutedEventArgs e)
		{
			var sel = GetFocused();

			switch (sel)
			{
				case SelectedItem.Hours:
					++Hours;
					break;
				case SelectedItem.Minutes:
					++Minutes;
					break;
				case SelectedItem.Seconds:
					++Seconds;
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private SelectedItem GetFocused()
		{
			// Seconds is also the result when no box has focus.
			return TxtHours.IsFocused
			       	? SelectedItem.Hours
			       	: TxtMinutes.IsFocused
			       	  	? SelectedItem.Minutes
			       	  	: SelectedItem.Seconds;
		}

		private void DownClick(object sender, RoutedEventArgs e)
		{
			var sel = GetFocused();

			switch (sel)
			{
				case SelectedItem.Hours:
					--Hours;
					break;
				case SelectedItem.Minutes:
					--Minutes;
					break;
				case SelectedItem.Seconds:
					--Seconds;
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}

	#region helpers

	#region InputBehavior

	internal static class InputBehavior
	{
		/// <summary>
		/// Holds the last text that passed the pattern, so edits that fail it can be rolled back.
		/// </summary>
		public static readonly DependencyProperty PreviousValueProperty =
			DependencyProperty.RegisterAttached("PreviousValue", typeof(object),
			                                    typeof(InputBehavior), new PropertyMetadata(null));

		public static void SetPreviousValue(TextBox element, object value)
		{
			element.SetValue(PreviousValueProperty, value);
		}
		public static object GetPreviousValue(TextBox element)
		{
			return element.GetValue(PreviousValueProperty);
		}

		public static readonly DependencyProperty PatternProperty =
			DependencyProperty.RegisterAttached("Pattern", typeof(string),
			                                    typeof(InputBehavior), new FrameworkPropertyMetadata(string.Empty,
			                                                                                         InputTypeChanged));

		private static void InputTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var textBox = d as TextBox;
			if (textBox == null) return;

			// Removing the handlers before adding them keeps a single pair attached when Pattern
			// changes more than once on the same box.
			textBox.PreviewTextInput -= TextInput;
			textBox.TextChanged -= TextChanged;

			textBox.PreviewTextInput += TextInput;
			textBox.TextChanged += TextChanged;

			// The rollback value starts as the text present when the pattern was set.
			textBox.SetValue(PreviousValueProperty, textBox.Text);
		}

		public static void SetPattern(TextBox textBox, string value)
		{
			textBox.SetValue(PatternProperty, value);
		}
		public static string GetPattern(TextBox textBox)
		{
			return (string)textBox.GetValue(PatternProperty);
		}

		/// <summary>
		/// Blocks typed input when the current text with the new characters put in place of the
		/// selection at the caret does not match.
		/// </summary>
		private static void TextInput(object sender, TextCompositionEventArgs e)
		{
			var textBox = sender as TextBox;
			if(textBox == null) return;

			// For example, with text 12, the caret after the 1 and nothing selected, typing 5
			// tests 152.
			string source = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength)
			                            .Insert(textBox.SelectionStart, e.Text);
			var pattern = textBox.GetValue(PatternProperty) as string;

			e.Handled = !IsMatch(source, pattern);
		}

		private static void TextChanged(object sender, TextChangedEventArgs e)
		{
			var textBox = sender as TextBox;
			if (textBox == null) return;

			ProcessTextChanged(textBox, textBox.GetValue(PatternProperty) as string);
		}

		private static void ProcessTextChanged(TextBox textBox, string pattern)
		{
			if(textBox == null) return;

			string source = textBox.Text;
			if (!IsMatch(source, pattern))
			{
				// This catches changes that bypass PreviewTextInput, such as pastes, deletions or
				// code setting Text. The assignment raises TextChanged again with the restored
				// text.
				textBox.Text = Convert.ToString(textBox.GetValue(PreviousValueProperty));
			}

			textBox.SetValue(PreviousValueProperty, textBox.Text);
		}

		private static bool IsMatch(this string source, string pattern)
		{
			// The pattern is compiled on every call and matches anywhere in the text unless it is
			// anchored, so the pattern [0-9] accepts a1. A null pattern makes the Regex
			// constructor throw.
			var regex = new System.Text.RegularExpressions.Regex(pattern);
			return regex.IsMatch(source);
		}
	}

	#endregion

	#endregion
}
