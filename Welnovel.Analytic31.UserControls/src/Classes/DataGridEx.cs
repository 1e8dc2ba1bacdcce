/*
 * A DataGrid whose copies include column headers. After each copy, it rewrites the clipboard text
 * so that '.' becomes the decimal separator of the installed UI culture, then raises
 * OnCopyToClipboard so listeners can react.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Controls.Common;

#pragma warning disable 1591
namespace Welnovel.Analytic31.UserControls.Classes
{
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    public class DataGridEx : DataGrid
    {
        public DataGridEx()
        {
            ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
        }

        private void DataGridEx_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // A template column stays in edit while a popup inside its editor (for example an
            // Extended WPF Toolkit picker) is still open.
            System.Type type = e.Column.GetType();
            if (type == typeof(DataGridTemplateColumn) || type == typeof(DataGridTemplateColumnEx))
            {
                var content = GuiUtils.GetVisualChild<Popup>(e.EditingElement, null);
                if (content != null && content.IsOpen)
                {
                    e.Cancel = true;
                }
            }
        }

        protected override void OnExecutedCopy(ExecutedRoutedEventArgs args)
        {
            base.OnExecutedCopy(args);

            // clipboard redirect
            string systemSeparator = CultureInfo.InstalledUICulture.NumberFormat.NumberDecimalSeparator;
            GuiUtils.ClipboardSafeSetText(GuiUtils.ClipboardSafeGetText().ReplaceEx(".", systemSeparator));
            CallOnCopyToClipboard();
        }

        public event CopyDelegate OnCopyToClipboard;

        protected void CallOnCopyToClipboard()
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the check and the call cannot leave a null to invoke.
            CopyDelegate handler = OnCopyToClipboard;
            if (handler != null)
            {
                handler(this);
            }
        }
    }
}
