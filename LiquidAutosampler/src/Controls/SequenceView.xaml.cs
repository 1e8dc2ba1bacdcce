/*
 * Shows a row of vial numbers centred on the selected position. Rebuild creates one star-sized
 * column and one TextBlock per visible slot, and UpdateView fills those blocks from Vials around
 * SelectedIndex. Changing ViewItemsCount runs both steps in that order, because the text pass
 * depends on the blocks Rebuild created. Changing Vials or SelectedIndex runs only the text pass.
 */
namespace LiquidAutosampler.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// SequenceView.xaml 的交互逻辑
    /// </summary>
    public partial class SequenceView
    {
        public static readonly DependencyProperty VialsProperty =
            DependencyProperty.Register("Vials", typeof(IEnumerable<int>), typeof(SequenceView),
                new FrameworkPropertyMetadata(null, VialsChanged));

        /// <summary>
        /// Shares VialsChanged with Vials, so moving the selection only refreshes the text and
        /// keeps the existing columns.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(SequenceView),
                new FrameworkPropertyMetadata(0, VialsChanged));

        /// <summary>
        /// The default of 3 is what the constructor's first Rebuild uses, before any binding sets a
        /// different count.
        /// </summary>
        public static readonly DependencyProperty ViewItemsCountProperty =
            DependencyProperty.Register("ViewItemsCount", typeof(int), typeof(SequenceView),
                new FrameworkPropertyMetadata(3, ViewItemsCountChanged));

        private static void VialsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SequenceView;

            if (control == null)
            {
                return;
            }
            control.UpdateView();
        }

        public IEnumerable<int> Vials
        {
            get
            {
                return (IEnumerable<int>)GetValue(VialsProperty);
            }

            set
            {
                SetValue(VialsProperty, value);
            }
        }

        public int SelectedIndex
        {
            get
            {
                return (int)GetValue(SelectedIndexProperty);
            }

            set
            {
                SetValue(SelectedIndexProperty, value);
            }
        }

        private static void ViewItemsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SequenceView;

            if (control == null)
            {
                return;
            }

            control.Rebuild();
            control.UpdateView();
        }

        public int ViewItemsCount
        {
            get
            {
                return (int)GetValue(ViewItemsCountProperty);
            }

            set
            {
                SetValue(ViewItemsCountProperty, value);
            }
        }

        /// <summary>
        /// Slot i shows Vials[SelectedIndex - half + i], with half = slot count / 2. With 3 slots
        /// and SelectedIndex 5, the slots show items 4, 5 and 6, and the middle slot holds the
        /// selection. A null Vials leaves the old texts in place.
        /// </summary>
        private void UpdateView()
        {
            if (Vials == null)
            {
                return;
            }

            // This relies on grid.Children holding only the TextBlocks Rebuild added, in column
            // order.
            var textBlocks = grid.Children.OfType<TextBlock>().ToArray();
            var half = textBlocks.Length / 2;
            for (var i = 0; i < half; i++)
            {
                textBlocks[i].Text = GetValueByIndex(Vials.ToList(), SelectedIndex - half + i);
            }
            
            for (var i = half; i < textBlocks.Length; i++)
            {
                textBlocks[i].Text = GetValueByIndex(Vials.ToList(), SelectedIndex - half + i);
            }
        }

        /// <summary>
        /// Out-of-range positions, including negative ones near the start of the list, give null,
        /// so that slot shows blank text.
        /// </summary>
        private static string GetValueByIndex(IList<int> values, int index)
        {
            if (values.Count <= index || index < 0)
            {
                return null;
            }

            return System.Convert.ToString(values[index]);
        }

        public SequenceView()
        {
            InitializeComponent();

            Rebuild();
            UpdateView();
        }

        /// <summary>
        /// Clearing the children and the definitions first keeps the column count equal to
        /// ViewItemsCount after a count change.
        /// </summary>
        private void Rebuild()
        {
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            grid.RowDefinitions.Clear();

            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });

            var half = ViewItemsCount / 2;
            for (var i = 0; i < half; i++)
            {
                AddTextBlock(i);
            }

            // The slot at index half is bold, the same slot UpdateView fills with the selected
            // vial. With 4 slots, half is 2, so column 2 is bold and shows SelectedIndex while
            // columns 0 and 1 show the two before it.
            for (var i = half; i < ViewItemsCount; i++)
            {
                AddTextBlock(i, bold: half == i);
            }
        }

        private void AddTextBlock(int index, double scale = 1, bool bold = false)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            var textBlock = new TextBlock
            {
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            // The column index equals the child's position in grid.Children, and UpdateView
            // depends on that match.
            textBlock.SetValue(Grid.ColumnProperty, index);
            textBlock.Style = null;
            // Makes the text one unit larger than the TextBlock's starting font size.
            textBlock.FontSize++;

            if (bold)
            {
                textBlock.FontWeight = FontWeights.UltraBold;
            }

            grid.Children.Add(textBlock);
        }
    }
}
