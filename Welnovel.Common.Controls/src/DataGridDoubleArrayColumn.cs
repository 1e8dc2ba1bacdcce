/*
 * Shows a bound array of doubles in a grid cell as a DoubleArrayTextBlock and edits it in a
 * DoubleArrayTextBox. The column's own Min and Max reach each editor through one-way bindings that
 * the constructor builds with the column as source, so later changes to either property update
 * open editors too. Styling, value binding and formatting are delegated to DataGridBaseColumn
 * helpers, and the display and edit paths each build a fresh element on every call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public class DataGridDoubleArrayColumn: DataGridBaseColumn
    {
        /// <summary>
        /// Built once in the constructor and handed to every editor this column creates; it reads
        /// Min from the column itself, not from the row item.
        /// </summary>
        private readonly Binding MinBinding;

        private readonly Binding MaxBinding;

        public double Min
        {
            get { return (double) GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        /// <summary>
        /// Both bounds default to 0, so a column with neither set passes Min == Max == 0 to its
        /// editors.
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof (double), typeof (DataGridDoubleArrayColumn), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public double Max
        {
            get { return (double) GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof (double), typeof (DataGridDoubleArrayColumn), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DataGridDoubleArrayColumn()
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
            // The grid's new-row placeholder gets an empty TextBlock, so no value binding is ever
            // attached to the placeholder object.
            if (dataItem == CollectionView.NewItemPlaceholder)
                return new TextBlock();

            DoubleArrayTextBlock tb = new DoubleArrayTextBlock();
            SyncProperties(tb);
            ApplyStyle(false, false, tb);
            ApplyBinding(tb, DoubleArrayTextBlock.ValueProperty);
            ApplyFormat(tb, DoubleArrayTextBlock.FormatProperty);
            ApplyStringFormat(tb, DoubleArrayTextBlock.StringFormatProperty);
            return tb;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // A read-only column builds no editor at all, so none of the bindings below are
            // created.
            if (IsReadOnly)
                return null;

            DoubleArrayTextBox tb = new DoubleArrayTextBox { SelectAllOnLoaded = SelectAllOnLoaded };
            SetupBorderThickness(tb);
            SyncProperties(tb);
            ApplyStyle(true, false, tb);
            ApplyBinding(tb, DoubleArrayTextBox.ValueProperty);
            // The editor receives the string format but, unlike the display element, no
            // ApplyFormat call.
            ApplyStringFormat(tb, DoubleArrayTextBox.StringFormatProperty);
            // One-way, so the editor can read the column's bounds but cannot write a value back
            // into Min or Max.
            ApplyBinding(tb, DoubleArrayTextBox.MaxProperty, MaxBinding);
            ApplyBinding(tb, DoubleArrayTextBox.MinProperty, MinBinding);
            return tb;
        }
    }
}
