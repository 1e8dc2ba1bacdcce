/*
 * Code-behind for a container that shows arbitrary InnerContent and handles a delete routed
 * command. The command is always enabled. Running it removes the SchedulerTask bound to the
 * command's source element from the Tasks of that task's parent SchedulerEvent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.UI.Helpers;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// TaskContainerControl.xaml 的交互逻辑
    /// </summary>
    public partial class TaskContainerControl
    {
        public static readonly DependencyProperty InnerContentProperty = DependencyProperty.Register(
            "InnerContent", typeof (object), typeof (TaskContainerControl), new PropertyMetadata(default(object)));

        public object InnerContent
        {
            get { return GetValue(InnerContentProperty); }
            set { SetValue(InnerContentProperty, value); }
        }

        public TaskContainerControl()
        {
            InitializeComponent();
        }

        private void CommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// The task is taken from e.Source's DataContext, which is the element that raised the
        /// command, not this container. If the source is not a FrameworkElement, its DataContext is
        /// not a task, or no parent event is found, the method returns without doing anything.
        /// </summary>
        private void ComamndDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var sourceControl = e.Source as FrameworkElement;
            if (sourceControl == null)
                return;
            var deletedTask = sourceControl.DataContext as SchedulerTask;
            if (deletedTask == null)
                return;
            var parentEvent = deletedTask.GetParent<SchedulerEvent>();
            if (parentEvent == null)
                return;
            parentEvent.Tasks.Remove(deletedTask);
        }
    }
}
