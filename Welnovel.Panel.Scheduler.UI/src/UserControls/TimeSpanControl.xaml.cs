/*
 * Editor for a time of day as hours, minutes and seconds, kept in step with a TimeSpan property
 * that binds two-way by default. Changing any part clamps all three parts to their ranges and
 * rebuilds TimeSpan from them. Setting TimeSpan copies its Hours, Minutes and Seconds components
 * back into the parts. The up and down buttons change the focused part, and clamping stops it at
 * the range ends instead of wrapping.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Welnovel.Panel.Scheduler.UI.UserControls;

/// <summary>
/// Interaction logic for TimeSpanControl.xaml
/// </summary>
public partial class TimeSpanControl : UserControl, IComponentConnector
{
	private enum SelectedItem
	{
		Hours,
		Minutes,
		Seconds
	}

	public static readonly DependencyProperty HoursProperty = DependencyProperty.Register("Hours", typeof(int), typeof(TimeSpanControl), new FrameworkPropertyMetadata(0, TimeChanged));

	public static readonly DependencyProperty MinutesProperty = DependencyProperty.Register("Minutes", typeof(int), typeof(TimeSpanControl), new FrameworkPropertyMetadata(0, TimeChanged));

	public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register("Seconds", typeof(int), typeof(TimeSpanControl), new FrameworkPropertyMetadata(0, TimeChanged));

	/// <summary>
	/// Two-way by default, so a bound source receives the value rebuilt from the parts.
	/// </summary>
	public static readonly DependencyProperty TimeSpanProperty = DependencyProperty.Register("TimeSpan", typeof(TimeSpan), typeof(TimeSpanControl), new FrameworkPropertyMetadata(default(TimeSpan), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, TimeSpanChanged));

	public int Hours
	{
		get
		{
			return (int)GetValue(HoursProperty);
		}
		set
		{
			SetValue(HoursProperty, value);
		}
	}

	public int Minutes
	{
		get
		{
			return (int)GetValue(MinutesProperty);
		}
		set
		{
			SetValue(MinutesProperty, value);
		}
	}

	public int Seconds
	{
		get
		{
			return (int)GetValue(SecondsProperty);
		}
		set
		{
			SetValue(SecondsProperty, value);
		}
	}

	public TimeSpan TimeSpan
	{
		get
		{
			return (TimeSpan)GetValue(TimeSpanProperty);
		}
		set
		{
			SetValue(TimeSpanProperty, value);
		}
	}

	public TimeSpanControl()
	{
		InitializeComponent();
	}

	private static void TimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is TimeSpanControl timeSpanControl)
		{
			// Each setter that changes a value re-enters this callback; once all parts are in
			// range, repeated sets change nothing and the recursion stops. Example: Minutes set to
			// 75 becomes 59.
			timeSpanControl.Hours = ToRange(timeSpanControl.Hours, 0, 23);
			timeSpanControl.Minutes = ToRange(timeSpanControl.Minutes, 0, 59);
			timeSpanControl.Seconds = ToRange(timeSpanControl.Seconds, 0, 59);
			// Setting TimeSpan runs TimeSpanChanged, which writes back the same part values and so
			// triggers nothing further.
			timeSpanControl.TimeSpan = new TimeSpan(timeSpanControl.Hours, timeSpanControl.Minutes, timeSpanControl.Seconds);
		}
	}

	private static void TimeSpanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is TimeSpanControl timeSpanControl)
		{
			TimeSpan timeSpan = (TimeSpan)e.NewValue;
			// Only the components are copied, so days are not carried: 1 day 2 hours gives Hours
			// 2.
			timeSpanControl.Hours = timeSpan.Hours;
			timeSpanControl.Minutes = timeSpan.Minutes;
			timeSpanControl.Seconds = timeSpan.Seconds;
		}
	}

	/// <summary>
	/// Clamps into [min, max]: with 0..23, 24 gives 23 and -1 gives 0.
	/// </summary>
	private static int ToRange(int value, int min, int max)
	{
		if (value < min)
		{
			return min;
		}
		if (value > max)
		{
			return max;
		}
		return value;
	}

	private void UpClick(object sender, RoutedEventArgs e)
	{
		switch (GetFocused())
		{
		case SelectedItem.Hours:
			// Going past a limit, e.g. Hours 23 to 24, is clamped back to 23 by TimeChanged.
			Hours++;
			break;
		case SelectedItem.Minutes:
			Minutes++;
			break;
		case SelectedItem.Seconds:
			Seconds++;
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Seconds is also chosen when no text box has focus.
	/// </summary>
	private SelectedItem GetFocused()
	{
		if (TxtHours.IsFocused)
		{
			return SelectedItem.Hours;
		}
		if (TxtMinutes.IsFocused)
		{
			return SelectedItem.Minutes;
		}
		return SelectedItem.Seconds;
	}

	private void DownClick(object sender, RoutedEventArgs e)
	{
		switch (GetFocused())
		{
		case SelectedItem.Hours:
			// Going below zero, e.g. Hours 0 to -1, is clamped back to 0.
			Hours--;
			break;
		case SelectedItem.Minutes:
			Minutes--;
			break;
		case SelectedItem.Seconds:
			Seconds--;
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}
}
