/*
 * Data grid column for the step table that shows each number as text. For GcbParam rows it
 * overlays the row's Description in gray at the right edge of the cell; editing uses the base
 * column unchanged.
 */
using System;
using System.Windows;
using Welnovel.Controls.Common;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.GC
{
    class GcbIsoBarDoubleColumn : DataGridDoubleColumn
    {
        #region Overrides of TextColumnBase

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return base.GenerateEditingElement(cell, dataItem);
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            // A NaN item gets an empty element, so a missing value shows as a blank cell instead
            // of "NaN".
            if (dataItem is Double && Double.IsNaN((double)dataItem))
            {
                return new FrameworkElement();
            }
            // If the base column returns anything other than a DoubleTextBlock, the cell gets no
            // content.
            var db = base.GenerateElement(cell, dataItem) as DoubleTextBlock;
            if (db == null) return null;
            var item = dataItem as GcbParam;
            if (item != null)
            {
                // Both children share one Grid cell, so the label is drawn over the value, and the
                // value uses the row's own number format.
                var grid = new Grid();
                db.StringFormat = item.Format;
                grid.Children.Add(db);
                grid.Children.Add(CreateTextBlock());
                return grid;
            }
            return db;
        }

        #endregion

        private FrameworkElement CreateTextBlock()
        {
            // The label is not hit-testable, so clicks pass through to the value underneath; the
            // right margin keeps it off the cell border.
            var textblock = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Foreground = Brushes.Gray,
                IsHitTestVisible = false,
                Margin = new Thickness(0, 0, 5, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            // Bound to the row's Description, so the label follows the split-mode marker as
            // GcbParams moves it.
            textblock.SetBinding(TextBlock.TextProperty, new Binding("Description"));
            return textblock;
        }
    }
}
