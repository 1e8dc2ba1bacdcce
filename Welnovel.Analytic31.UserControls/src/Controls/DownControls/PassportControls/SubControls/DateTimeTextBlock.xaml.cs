/*
 * Text block that shows a DateTime dependency property as text. Text has no storage of its own and
 * is computed on each read, so each DateTime change raises PropertyChanged for "Text" to make
 * bindings on Text read it again.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls
{
	public partial class DateTimeTextBlock : INotifyPropertyChanged
	{
		// ReSharper disable once InconsistentNaming
		internal const string TextStr = "Text";

		public DateTimeTextBlock()
		{
			InitializeComponent();
		}


		public string Text
		{
			get
			{
				return GetText();
			}
		}

		private string GetText()
		{
			// The default DateTime is the property's registered default, so an unset value shows
			// "-" rather than the year-one date.
			if (DateTime == default(DateTime))
			{
				return "-";
			}

			// Day, month, four-digit year, then time on a 24-hour clock with seconds.
			return DateTime.ToString("dd.MM.yyyy HH:mm:ss");
		}

		// ReSharper disable once InconsistentNaming
		public static readonly DependencyProperty DateTimeProperty =
			DependencyProperty.Register("DateTime", typeof(DateTime), typeof(DateTimeTextBlock),
						new PropertyMetadata(new DateTime(), DateTimeChanged));

		/// <summary>
		/// Runs on each change of DateTime, whether it is set in code or by a binding.
		/// </summary>
		private static void DateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// ReSharper disable once PossibleNullReferenceException
			((DateTimeTextBlock)d).OnPropertyChanged(TextStr);
		}

		public DateTime DateTime
		{
			get { return (DateTime)GetValue(DateTimeProperty); }
			set { SetValue(DateTimeProperty, value); }
		}

		// Property changed
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
