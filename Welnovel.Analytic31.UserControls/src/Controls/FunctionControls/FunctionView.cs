using System.ComponentModel;
using System.Windows;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.Controls.FunctionControls
{
	/// <summary>
	/// TextBlock that shows a calibration function as text and rebuilds that text whenever the
	/// function, the format, or any property of the format changes.
	/// </summary>
	public class FunctionView: TextBlock, IWeakEventListener
	{
		public static readonly DependencyProperty FunctionProperty = DependencyProperty.Register("Function", typeof(CalibrationFunction),
			typeof(FunctionView), new PropertyMetadata(null, FunctionChanged));

		private static void FunctionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var inst = d as FunctionView;
			if (inst == null) return;
			inst.Refresh();
		}

		public CalibrationFunction Function
		{
			get { return (CalibrationFunction)GetValue(FunctionProperty); }
			set { SetValue(FunctionProperty, value); }
		}

		public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(DigitFormat),
			typeof(FunctionView), new PropertyMetadata(null, FormatChanged));

		private static void FormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var inst = d as FunctionView;
			if (inst == null) return;
			inst.OnFormatChanged();
			inst.Refresh();
		}

		public DigitFormat Format
		{
			get { return (DigitFormat)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}

		protected void OnFormatChanged()
		{
			var newFormat = Format;
			if (newFormat == null) return;
			// Removing before adding keeps one subscription per format when the same format is
			// assigned again. The listener on a previous format is never removed, so it keeps
			// calling Refresh.
			PropertyChangedEventManager.RemoveListener(newFormat, this, string.Empty);
			PropertyChangedEventManager.AddListener(newFormat, this, string.Empty);
		}

		private void Refresh()
		{
			// Shows an empty string while Format is null, because the converter returns empty
			// without a format.
			Text = FunctionToStr.Instance.Convert(Function, Format);
		}

		/// <summary> Receives events from the centralized event manager. </summary>
		/// <param name="managerType"> The type of the <see cref="WeakEventManager" /> calling this method. </param>
		/// <param name="sender"> Object that originated the event. </param>
		/// <param name="e"> Event data. </param>
		/// <returns> true if the listener handled the event; otherwise, false. </returns>
		public bool ReceiveWeakEvent(System.Type managerType, object sender, System.EventArgs e)
		{
			// Any property change on the format, whatever its name, triggers a full rebuild of the
			// text.
			Refresh();
			return true;
		}
	}
}
