/*
 * A DataGrid template column that also carries a binding, exposed through IAutoFillColumn.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Panel.Scheduler.UI.UserControls;

internal class AutoFillTemplateColumn : DataGridTemplateColumn, IAutoFillColumn
{
	public BindingBase AutoFillBinding { get; set; }
}
