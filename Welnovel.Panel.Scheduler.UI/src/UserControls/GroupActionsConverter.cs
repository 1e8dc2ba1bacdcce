/*
 * Shows a group action's element only when the bound analysis task lists that action.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class GroupActionsConverter : MultiConverterBase<GroupActionsConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must be the group action and values[1] the task, and a mismatch in either
            // yields null. The element is visible when the task's GroupActions contains the
            // action's Id.
            var groupAction = values[0] as SchedulerGroupAction;
            if (groupAction == null)
                return null;

            var task = values[1] as AnalysisTask;
            if (task == null)
                return null;

            return task.GroupActions.Contains(groupAction.Id) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
