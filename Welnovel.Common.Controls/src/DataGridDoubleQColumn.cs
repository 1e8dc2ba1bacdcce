/*
 * Shows a bound value in a grid cell as a DoubleQTextBlock and edits it in a DoubleQTextBox.
 * Besides the base-column format and zero-value text, the display element gets a NullValueText
 * that the column passes down through a one-way binding with itself as source, defaulting to a
 * resource string. The editor gets only styling and the value binding: no range, format or null
 * text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public class DataGridDoubleQColumn : DataGridBaseColumn
    {
        /// <summary>
        /// Protected, so derived columns can reuse or replace the binding that feeds NullValueText
        /// into display elements.
        /// </summary>
        protected Binding NullValueBinding;

        public string NullValueText
        {
            get { return (string)GetValue(NullValueTextProperty); }
            set { SetValue(NullValueTextProperty, value); }
        }

        /// <summary>
        /// The default comes from the assembly's resources, so it follows whatever resource culture
        /// is active when the property metadata is registered.
        /// </summary>
        public static readonly DependencyProperty NullValueTextProperty =
            DependencyProperty.Register("NullValueText", typeof (string), typeof (DataGridDoubleQColumn), new UIPropertyMetadata(Properties.Resources.DoubleQTextBlock_NullValueTextProperty));

        public DataGridDoubleQColumn()
        {
            NullValueBinding = new Binding(nameof(NullValueText))
            {
                Mode = BindingMode.OneWay,
                Source = this,
            };
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            // The new-row placeholder gets an empty TextBlock rather than a bound
            // DoubleQTextBlock.
            if (dataItem == CollectionView.NewItemPlaceholder)
                return new TextBlock();

            DoubleQTextBlock tb = new DoubleQTextBlock();
            SyncProperties(tb);
            ApplyStyle(false, false, tb);
            ApplyBinding(tb, DoubleQTextBlock.ValueProperty);
            ApplyFormat(tb, DoubleQTextBlock.FormatProperty);
            ApplyStringFormat(tb, DoubleQTextBlock.StringFormatProperty);
            ApplyZeroValue(tb, DoubleQTextBlock.ZeroValueTextProperty);
            // Bound one-way to the column, so changing NullValueText on the column updates cells
            // already shown.
            ApplyBinding(tb, DoubleQTextBlock.NullValueTextProperty, NullValueBinding);

            if (!IsColorBackground)
                return tb;

            // With IsColorBackground set, the text block and the row item go to ColorBackground,
            // whose result becomes the cell content.
            return ColorBackground(tb, dataItem);
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (IsReadOnly)
                return null;

            DoubleQTextBox tb = new DoubleQTextBox { SelectAllOnLoaded = SelectAllOnLoaded };
            SetupBorderThickness(tb);
            SyncProperties(tb);
            ApplyStyle(true, false, tb);
            // The only data binding on the editor; NullValueText and formatting are not passed to
            // it.
            ApplyBinding(tb, DoubleQTextBox.ValueProperty);
            return tb;
        }
    }

}
