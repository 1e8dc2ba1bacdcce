/*
 * Shows a bound integer in a grid cell as an IntTextBlock and edits it in an IntTextBox limited by
 * the column's Min and Max. The constructor makes one-way bindings from those two column
 * properties to the editor, so range changes on the column flow into editors while editing is in
 * progress. The display path adds Format, StringFormat and zero-value text; the edit path adds
 * border setup and the initial select-all option.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public class DataGridIntColumn : DataGridBaseColumn
    {
        /// <summary>
        /// Created once and reused for every editor; the source is the column, not the row item.
        /// </summary>
        private readonly Binding MinBinding;

        private readonly Binding MaxBinding;

        public int Min
        {
            get { return (int)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        /// <summary>
        /// Integer bounds defaulting to 0; with neither set the editor receives Min == Max == 0.
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(int), typeof(DataGridIntColumn), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public int Max
        {
            get { return (int)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(int), typeof(DataGridIntColumn), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DataGridIntColumn()
        {
            MinBinding = new Binding(nameof(Min))
            {
                Mode = BindingMode.OneWay,
                Source = this,
            };

            MaxBinding = new Binding(nameof(Max))
            {
                Mode = BindingMode.OneWay,
                Source = this,
            };
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            // The grid's new-row placeholder gets an empty TextBlock with no value binding.
            if (dataItem == CollectionView.NewItemPlaceholder)
                return new TextBlock();

            IntTextBlock tb = new IntTextBlock();
            SyncProperties(tb);
            ApplyStyle(false, false, tb);
            ApplyBinding(tb, IntTextBlock.ValueProperty);
            ApplyFormat(tb, IntTextBlock.FormatProperty);
            ApplyStringFormat(tb, IntTextBlock.StringFormatProperty);
            // Lets a zero value display as the column's zero-value text in place of the number.
            ApplyZeroValue(tb, IntTextBlock.ZeroValueTextProperty);
            return tb;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // Read-only columns create no editor, so no range bindings are made.
            if (IsReadOnly)
                return null;

            IntTextBox tb = new IntTextBox {SelectAllOnLoaded = SelectAllOnLoaded };
            SetupBorderThickness(tb);
            SyncProperties(tb);
            ApplyStyle(true, false, tb);
            ApplyBinding(tb, IntTextBox.ValueProperty);
            // One-way, so the editor cannot change the column's Max or Min.
            ApplyBinding(tb, IntTextBox.MaxProperty, MaxBinding);
            ApplyBinding(tb, IntTextBox.MinProperty, MinBinding);
            return tb;
        }
    }
}
