/*
 * Shows a sliding window of ViewItemsCount numbers from Vials centered on SelectedIndex. Rebuild
 * lays out one star column and TextBlock per slot, narrowing and shrinking the outer ones, and
 * UpdateView fills their text. A change to Vials or SelectedIndex only refreshes text, while a
 * change to ViewItemsCount rebuilds the slots first; the constructor does both once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// Логика взаимодействия для SequenceView.xaml
    /// </summary>
    public partial class SequenceView
    {
        #region DependencyProperties

        public static readonly DependencyProperty VialsProperty = 
            DependencyProperty.Register("Vials", typeof(IEnumerable<int>), typeof (SequenceView), 
                new FrameworkPropertyMetadata(default(IEnumerable<int>), VialsChanged));

        private static void VialsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sequenceView = d as SequenceView;
            if (sequenceView == null)
            {
                return;
            }
            sequenceView.UpdateView();
        }

        /// <summary>
        /// Shares VialsChanged so moving the selection refreshes the text without rebuilding the
        /// grid.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof (int), typeof (SequenceView),
                new FrameworkPropertyMetadata(0, VialsChanged));

        public static readonly DependencyProperty ViewItemsCountProperty = 
            DependencyProperty.Register("ViewItemsCount", typeof (int), typeof (SequenceView), 
                new FrameworkPropertyMetadata(3, ViewItemsCountChanged));

        private static void ViewItemsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sequenceView = d as SequenceView;
            if (sequenceView == null)
            {
                return;
            }
            sequenceView.Rebuild();
            sequenceView.UpdateView();
        }

        #endregion

        #region Properties

        public IEnumerable<int> Vials
        {
            get { return (IEnumerable<int>)GetValue(VialsProperty); }
            set { SetValue(VialsProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public int ViewItemsCount
        {
            get { return (int)GetValue(ViewItemsCountProperty); }
            set { SetValue(ViewItemsCountProperty, value); }
        }

        #endregion

        #region Private methods

        private void UpdateView()
        {
            if (Vials == null)
            {
                return;
            }

            // Relies on Grd.Children holding the blocks in column order, as Rebuild adds them.
            var tbs = Grd.Children.OfType<TextBlock>().ToArray();
            var leftPartCount = tbs.Length / 2;
            for (var i = 0; i < leftPartCount; i++)
            {
                // Slot i shows Vials[SelectedIndex - leftPartCount + i]; e.g. 3 slots with
                // SelectedIndex 5 show items 4, 5 and 6.
                tbs[i].Text = GetValueByIndex(Vials.ToList(), SelectedIndex - leftPartCount + i);
            }
            for (var i = leftPartCount; i < tbs.Length; i++)
            {
                tbs[i].Text = GetValueByIndex(Vials.ToList(), SelectedIndex - leftPartCount + i);
            }
        }

        /// <summary>
        /// Returns null for an index outside the list, which leaves that slot blank near either end
        /// of the sequence.
        /// </summary>
        private static string GetValueByIndex(IList<int> values, int index)
        {
            if ((values.Count <= index) || (index < 0))
            {
                return null;
            }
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

            Grd.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

            // Scales rise from 0.7 at the edge to 1.0 in the middle; e.g. 5 slots give step 0.15
            // and scales 0.7, 0.85, 1.0, 0.85, 0.7. With an even count such as 4, the bold 1.0
            // slot is index 2, right of middle; with 1 slot, the step is an infinite double and
            // the single bold slot keeps 0.7.
            var leftPartCount = ViewItemsCount/2;
            var step = (1 - 0.7)/leftPartCount;
            var scale = 0.7;
            for (var i = 0; i < leftPartCount; i++)
            {
                AddTextBlock(i, scale, false);
                scale += step;
            }

            for (var i = leftPartCount; i < ViewItemsCount; i++)
            {
                AddTextBlock(i, scale, leftPartCount == i);
                scale -= step;
            }
        }

        private void AddTextBlock(int index, double scale, bool bold = false)
        {
            Grd.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var textBlock = new TextBlock
            {
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            textBlock.SetValue(Grid.ColumnProperty, index);
            // Scaling only along X narrows the outer blocks while their height stays the same.
            textBlock.LayoutTransform = new ScaleTransform(scale, 1d, 100, 100);
            // Clearing the style before incrementing makes the base size the element's default
            // font size plus one.
            textBlock.Style = null;
            textBlock.FontSize++;

            if (bold)
            {
                textBlock.FontWeight = FontWeights.UltraBold;
            }
            else
            {
                // Outer blocks also get their font size multiplied by the scale, while the bold
                // center keeps the full size.
                textBlock.FontSize *= scale;
            }

            Grd.Children.Add(textBlock);
        }

        #endregion
    }
}
