/*
 * Plain text grid column built on DataGridBaseColumn: a TextBlock bound to the cell value for
 * display and a SpecialTextBox for editing, both styled through the shared base helpers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public class DataGridTextColumnEx: DataGridBaseColumn
    {
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            // The new-row placeholder gets an unbound TextBlock.
            if (dataItem == CollectionView.NewItemPlaceholder)
                return new TextBlock();

            TextBlock tb = new TextBlock();
            SyncProperties(tb);
            ApplyStyle(false, false, tb);
            ApplyBinding(tb, TextBlock.TextProperty);
            return tb;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (IsReadOnly)
                return null;

            // The column's SelectAllOnLoaded goes to the control's SelectOnLoaded; the variable is
            // typed as TextBox, so the binding below targets TextBox.TextProperty.
            TextBox tb = new SpecialTextBox { SelectOnLoaded = SelectAllOnLoaded };
            SetupBorderThickness(tb);
            SyncProperties(tb);
            ApplyStyle(true, false, tb);
            ApplyBinding(tb, TextBox.TextProperty);
            return tb;
        }
    }
}
