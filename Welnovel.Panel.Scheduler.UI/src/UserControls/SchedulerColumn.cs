/*
 * A DataGrid column whose cells come from the UI plugin of the row task's peripheral. The plugin's
 * column controls are matched to this column by Name against Header.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Peripheral.Common.UI;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.Scheduler.UI.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class SchedulerColumn : DataGridTextColumn
    {
        protected override System.Windows.FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            // When nothing matches, an empty FrameworkElement is returned so the cell shows
            // nothing. Display uses Control, while editing uses EditingControl.
            var columnControl = GetControl(dataItem);
            if (columnControl != null)
            {                
                return columnControl.Control;
            }
            return new FrameworkElement();
        }

        protected override System.Windows.FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var columnControl = GetControl(dataItem);
            if (columnControl != null)
            {
                return columnControl.EditingControl;
            }
            return new FrameworkElement();
        }

        public IColumnControl GetControl(object dataItem)
        {
            var task = dataItem as AnalysisTask;
            // Rows that are not analysis tasks, or that have no peripheral plugin or plugin UI,
            // yield null.
            if (task == null || task.PeripheralPlugin == null)
                return null;
            var ui = UiPluginHelper.GetPluginUi(task.PeripheralPlugin);
            if (ui == null)
                return null;
            // object.Equals compares the control's Name with the Header, so a null Name matches
            // only a null Header.
            return ui.GetColumnsControl().FirstOrDefault(c => object.Equals(c.Name, Header));
        }
    }
}
