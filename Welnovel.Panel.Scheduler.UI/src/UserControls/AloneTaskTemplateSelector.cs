/*
 * Picks a cell template for a scheduler task from the UI plugin registered under the task's Id. A
 * value that is not a task, or a task with no registered UI, gets an empty template.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.UI.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class AloneTaskTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var task = item as SchedulerTask;
            if (task == null)
                return new DataTemplate();
            var mng = TaskUiPluginManager.Instance;
            var ui = mng[task.Id];
            if (ui == null) return new DataTemplate();
            var t = new DataTemplate();
            // The factory records only the control's type. Each time the template is applied, WPF
            // builds a fresh instance through that type's constructor, not the control that
            // GetControl returned.
            var f = new FrameworkElementFactory(ui.GetControl().GetType());
            f.Name = "MsdSetupControlFactory";
            t.VisualTree = f;
            return t;
        }
    }
}
