/*
 * Computes, for a binding, the offset between the screen-space centers of two channel panels,
 * reduced to the remainder within one grid step on each axis.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.UI.Mnemo
{
	class OffsetConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// Index 0 is the panel being placed and 4 the reference panel, and 3 must be a
				// MnemoDeviceBase; if any is missing the offset is (0,0).
				var pOutput = values[0] as ChannelPanel;
				var pRefCan = values[4] as ChannelPanel;
				var pDeviceBase = values[3] as MnemoDeviceBase;
				if (pOutput == null || pRefCan == null || pDeviceBase == null)
				{
					return new Point(0, 0);
				}
				if (!pRefCan.Focusable) return Binding.DoNothing;

				var focusablePoint = pRefCan.PointToScreen(new Point(ChannelPanel.GetCenterX(pRefCan), ChannelPanel.GetCenterY(pRefCan)));
				var basePoint = pOutput.PointToScreen(new Point(ChannelPanel.GetCenterX(pOutput), ChannelPanel.GetCenterY(pOutput)));
				// The C# remainder keeps the sign of the difference, so a reference panel left of
				// or above the base gives a negative offset.
				var x = (focusablePoint.X - basePoint.X) % ChannelPanel.XStep;
				var y = (focusablePoint.Y - basePoint.Y) % ChannelPanel.YStep;
				return new Point(x, y);
			}
			catch (Exception ex)
			{
				EventsLogger.Current.ErrorMessage(this, ex, "{DA49D163-CC13-418D-BD62-9E92B988B015}", false);
				return Binding.DoNothing;
			}
		}

		/// <summary>
		/// One-way only: edits are never pushed back to the sources.
		/// </summary>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return new object[] { Binding.DoNothing };
		}

		#endregion
	}
}
