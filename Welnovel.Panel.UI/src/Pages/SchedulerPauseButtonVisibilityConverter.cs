/*
 * Shows the pause button only while the scheduler is busy and not paused.
 */
namespace Welnovel.Panel.UI.Pages
{
	using System;
	using System.Globalization;
	using System.Windows;

	using UI.Common.Helpers;

	/// <summary>
	/// Конвертор видимости кнопки PAUSE
	/// </summary>
	internal class SchedulerPauseButtonVisibilityConverter : MultiConverterBase<SchedulerPauseButtonVisibilityConverter>
	{
		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// values[0] is the paused flag and values[1] the busy flag; a non-bool counts as false
			// and fewer than two values throws, so busy true with paused false gives Visible.
			var isPaused = values[0] is bool && (bool)values[0];
			var isBusy = values[1] is bool && (bool)values[1];

			return !isPaused && isBusy ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
