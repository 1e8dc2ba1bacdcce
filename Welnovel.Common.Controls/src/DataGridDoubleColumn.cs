/*
 * Shows a bound double in a grid cell as a DoubleTextBlock and edits it in a DoubleTextBox limited
 * by the column's Min and Max. The bounds reach each editor through one-way bindings sourced on
 * the column, created once in the constructor. On the display path the column also applies its
 * zero-value text and can wrap the text block in a coloured background chosen per data item. All
 * styling and binding work goes through DataGridBaseColumn helpers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public class DataGridDoubleColumn: DataGridBaseColumn
    {
        /// <summary>
        /// Shared by every editor this column generates; its source is the column, so changing Min
        /// updates editors already open.
        /// </summary>
        private readonly Binding MinBinding;

        private readonly Binding MaxBinding;

        public double Min
        {
            get { return (double) GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        /// <summary>
        /// Defaults to 0; the same default for Max means the editor receives an equal pair unless
        /// one is set.
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof (double), typeof (DataGridDoubleColumn), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public double Max
        {
            get { return (double) GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof (double), typeof (DataGridDoubleColumn), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DataGridDoubleColumn()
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
            // The new-row placeholder gets a plain TextBlock with no value binding.
            if (dataItem == CollectionView.NewItemPlaceholder)
                return new TextBlock();

            DoubleTextBlock tb = new DoubleTextBlock();
            SyncProperties(tb);
            ApplyStyle(false, false, tb);
            ApplyBinding(tb, DoubleTextBlock.ValueProperty);
            ApplyFormat(tb, DoubleTextBlock.FormatProperty);
            ApplyStringFormat(tb, DoubleTextBlock.StringFormatProperty);
            // Lets the cell show the column's zero-value text in place of the number when the
            // value is zero.
            ApplyZeroValue(tb, DoubleTextBlock.ZeroValueTextProperty);

            // With the colour option off the text block is the cell content; with it on,
            // ColorBackground gets the text block and the row's data item and its result becomes
            // the content.
            if (!IsColorBackground)
                return tb;

            return ColorBackground(tb, dataItem);
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (IsReadOnly)
                return null;

            DoubleTextBox tb = new DoubleTextBox { SelectAllOnLoaded = SelectAllOnLoaded };
            SetupBorderThickness(tb);
            SyncProperties(tb);
            ApplyStyle(true, false, tb);
            // Unlike the display element, the editor gets neither Format nor StringFormat, only
            // the value and its range.
            ApplyBinding(tb, DoubleTextBox.ValueProperty);
            ApplyBinding(tb, DoubleTextBox.MaxProperty, MaxBinding);
            ApplyBinding(tb, DoubleTextBox.MinProperty, MinBinding);
            return tb;
        }
    }
}
