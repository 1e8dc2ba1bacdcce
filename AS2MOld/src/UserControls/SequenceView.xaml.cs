/*
 * Shows a row of vial numbers around a selected position. The selected vial sits in slot
 * ViewItemsCount/2 in bold, and the neighbours get narrower and smaller toward the edges. Rebuild
 * creates one grid column and one text block per slot. UpdateView fills the slots from Vials,
 * centred on SelectedIndex, and leaves slots outside the list blank. Changing Vials or
 * SelectedIndex refills the text, while changing ViewItemsCount rebuilds the slots first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AS2MOld.UserControls
{
	/// <summary>
	/// Interaction logic for SequenceView.xaml
	/// </summary>
	public partial class SequenceView : UserControl
	{
		#region Properties

		public static readonly DependencyProperty VialsProperty = DependencyProperty.Register(
			"Vials",
			typeof(IEnumerable<int>),
			typeof(SequenceView),
			new FrameworkPropertyMetadata(null, VialsChanged));

		private static void VialsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (!(d is SequenceView instance))
				return;

			instance.UpdateView();
		}

		public IEnumerable<int> Vials
		{
			get => (IEnumerable<int>)GetValue(VialsProperty);
			set => SetValue(VialsProperty, value);
		}

		public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
			"SelectedIndex",
			typeof(int),
			typeof(SequenceView),
			new FrameworkPropertyMetadata(0, VialsChanged));

		public int SelectedIndex
		{
			get => (int)GetValue(SelectedIndexProperty);
			set => SetValue(SelectedIndexProperty, value);
		}

		public static readonly DependencyProperty ViewItemsCountProperty = DependencyProperty.Register(
			"ViewItemsCount",
			typeof(int),
			typeof(SequenceView),
			new FrameworkPropertyMetadata(3, ViewItemsCountChanged));

		private static void ViewItemsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (!(d is SequenceView instance))
				return;

			instance.Rebuild();
			instance.UpdateView();
		}

		public int ViewItemsCount
		{
			get => (int)GetValue(ViewItemsCountProperty);
			set => SetValue(ViewItemsCountProperty, value);
		}
		#endregion

		private void UpdateView()
		{
			if (Vials == null)
				return;

			var views = Grd.Children.OfType<TextBlock>().ToArray();
			// Slot i shows entry SelectedIndex - half + i. For example, with 3 slots and
			// SelectedIndex 0, the slots show blank, entry 0 and entry 1.
			var selectedValIndex = views.Length / 2;
			for (int i = 0; i < selectedValIndex; i++)
				views[i].Text = GetValueByIndex(Vials.ToList(), SelectedIndex - selectedValIndex + i);

			for (int i = selectedValIndex; i < views.Length; i++)
				views[i].Text = GetValueByIndex(Vials.ToList(), SelectedIndex - selectedValIndex + i);
		}

		private static string GetValueByIndex(IList<int> values, int index)
		{
			// An index before the start or past the end gives null, which leaves that slot blank.
			if (values.Count <= index || index < 0)
				return null;

			return Convert.ToString(values[index]);
		}

		public SequenceView()
		{
			InitializeComponent();
			Rebuild();
			UpdateView();
		}

		private void Rebuild()
		{
			Grd.Children.Clear();
			Grd.ColumnDefinitions.Clear();
			Grd.RowDefinitions.Clear();
			Grd.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			var itemHalfIndex = ViewItemsCount / 2;
			// Widths grow from 0.7 toward 1.0 across the left half and shrink back on the right.
			// With 5 slots the step is 0.15, giving 0.7, 0.85, 1.0, 0.85 and 0.7.
			var stepScale = (1.0 - 0.7) / itemHalfIndex;
			var scale = 0.7;
			for (int i = 0; i < itemHalfIndex; i++)
			{
				AddTextBlock(i, scale);
				scale += stepScale;
			}

			for (int i = itemHalfIndex; i < ViewItemsCount; i++)
			{
				AddTextBlock(i, scale, itemHalfIndex == i);
				scale -= stepScale;
			}
		}

		private void AddTextBlock(int index, double scale, bool bold = false)
		{
			Grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			var tb = new TextBlock { TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
			// Children are added left to right, so their order matches the column order that
			// UpdateView relies on.
			tb.SetValue(Grid.ColumnProperty, index);
			// Scales the width only; the height factor stays 1.
			tb.LayoutTransform = new ScaleTransform(scale, 1, 100, 100);
			tb.Style = null;
			// The font is one unit larger than the default, and non-bold slots then shrink it by
			// the same factor as their width.
			tb.FontSize++;
			if (bold)
				tb.FontWeight = FontWeights.UltraBold;
			else
				tb.FontSize *= scale;
			Grd.Children.Add(tb);
		}
	}
}
