/*
 * Shows a single event with a CloseCommand that its owner supplies, and StatusToBrushConverter
 * turns the event's status into one of four brushes for display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Welnovel.Panel.TaskManager.UI.UserControls
{
	public partial class EventControl
	{
		public static readonly DependencyProperty CloseCommandProperty =
			DependencyProperty.Register("CloseCommand", typeof (RoutedUICommand), typeof (EventControl),
			                            new PropertyMetadata(null));

		public EventControl()
		{
			InitializeComponent();
		}

		public RoutedUICommand CloseCommand
		{
			get { return (RoutedUICommand) GetValue(CloseCommandProperty); }
			set { SetValue(CloseCommandProperty, value); }
		}
	}

	internal class StatusToBrushConverter :
		IValueConverter
	{
		/// <summary>
		/// The user of the converter assigns each brush, and a status whose brush was left unset
		/// converts to null.
		/// </summary>
		public Brush ProcessingBrush { get; set; }
		public Brush WaitingBrush { get; set; }
		public Brush FinishedBrush { get; set; }
		public Brush DisabledBrush { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Input that is not an EventStatus, including null, yields null, and a status outside
			// the four handled cases throws.
			if(!(value is EventStatus))
				return null;

			switch((EventStatus) value)
			{
				case EventStatus.Waiting:
					return WaitingBrush;
				case EventStatus.Processing:
					return ProcessingBrush;
				case EventStatus.Finished:
					return FinishedBrush;
				case EventStatus.Disabled:
					return DisabledBrush;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Binding.DoNothing leaves the source untouched, so a binding through this converter
			// works one way only.
			return Binding.DoNothing;
		}
	}
}
