/*
 * Shows Text in the inner TbText, cutting characters off its start and prefixing ".." until the
 * result fits the width. Trimming is redone when Text changes, when ActualWidth changes and during
 * measuring. Widths come from FormattedText using TbText's font.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.Converter.Common.CommonControls
{
	/// <summary>
	///		Interaction logic for TrimmedTextBlock.
	/// </summary>
	public partial class TrimmedTextBlock : UserControl
	{
		private const string Ellipsis = "..";

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof (string), typeof (TrimmedTextBlock),
				new FrameworkPropertyMetadata(null, TextChanged));


		private double _rightOffset = 35;

		public TrimmedTextBlock()
		{
			InitializeComponent();

			var widthPropertyDescriptor =
				System.ComponentModel.DependencyPropertyDescriptor.FromProperty(
					ActualWidthProperty, typeof (TrimmedTextBlock));

			// The Loaded handler removes and re-adds the handler so it is attached exactly once
			// after each reload. Removing it on Unloaded drops the descriptor's reference to this
			// control.
			widthPropertyDescriptor.AddValueChanged(this, WidthChanged);
			Loaded += (s, e) =>
			{
				widthPropertyDescriptor.RemoveValueChanged(this, WidthChanged);
				widthPropertyDescriptor.AddValueChanged(this, WidthChanged);
			};
			Unloaded += (s, e) => widthPropertyDescriptor.RemoveValueChanged(this, WidthChanged);
		}

		public string Text
		{
			get { return (string) GetValue( TextProperty ); }
			set { SetValue( TextProperty, value ); }
		}

		private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tt = d as TrimmedTextBlock;
			if (tt == null)
				return;

			tt.TbText.Text = tt.GetTrimmedText(tt.ActualWidth);
		}

		private void WidthChanged(object sender, EventArgs e)
		{
			TbText.Text = GetTrimmedText(ActualWidth);
		}

		protected override Size MeasureOverride(Size constraint)
		{
			// Reports the size of the trimmed text; an infinite constraint lets the full text fit.
			return MeasureString(GetTrimmedText(constraint.Width));
		}

		private Size MeasureString(string candidate)
		{
			var formattedText = new FormattedText(
				candidate,
				CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight,
				new Typeface(TbText.FontFamily, TbText.FontStyle, TbText.FontWeight, TbText.FontStretch),
				TbText.FontSize,
				Brushes.Black,
				new NumberSubstitution(),
				TextFormattingMode.Display);

			return new Size(formattedText.Width + 5, formattedText.Height);
		}

		public double RightOffset
		{
			get { return _rightOffset; }
			set { _rightOffset = value; }
		}

		private string GetTrimmedText(double width)
		{
			if (string.IsNullOrEmpty(Text))
				return string.Empty;

			var candidate = Text;
			bool fits;

			bool ellipsisRequired = false;

			do
			{
				// After the first pass the candidate is shorter than Text, so it is measured with
				// the prefix. For example, for ABCDEF where ..DEF is the widest string that fits,
				// ABCDEF, ..BCDEF and ..CDEF fail, and ..DEF fits and is returned.
				fits = MeasureString(candidate != Text ? string.Format("{1}{0}", candidate, Ellipsis) : Text).Width <= width;

				if (fits == false)
				{
					ellipsisRequired = true;
					candidate = candidate.Substring(1, candidate.Length - 1);

					// When no character is left, only the prefix is returned, even if it does not
					// fit.
					if (candidate.Length == 0)
						return Ellipsis;
				}
			} while (fits == false);

			return ellipsisRequired ? string.Format("{1}{0}", candidate, Ellipsis) : Text;
		}
	}
}
