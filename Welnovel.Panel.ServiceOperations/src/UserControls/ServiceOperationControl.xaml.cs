/*
 * Code-behind for the service operation editor, handling routed commands, buttons, menus and
 * drag-and-drop. Most handlers cast the sender or the original source to an element, read the item
 * from that element's DataContext, and return silently if either type does not match. Several
 * handlers act on ServiceOperations.Instance.ActiveOperation rather than on this control's own
 * DataContext, so they do nothing when no operation is active. The clipboard supplies the
 * operation icon and receives variable ids.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.ServiceOperations.UserControls
{
    public partial class ServiceOperationControl
    {
        // Constructors
        public ServiceOperationControl()
        {
            this.InitializeComponent();
        }

        // Methods
        private void DeleteEventCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled: the Executed handler itself ignores elements that are not bound to
            // an event, and does nothing when no operation is active.
            e.CanExecute = true;
        }

        private void DeleteEventCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // OriginalSource is the element that raised the command, so its DataContext is the
            // clicked event row and not this control's data.
            var element = e.OriginalSource as FrameworkElement;
            if (element == null)
            {
                return;
            }

            var serviceOperationEvent = element.DataContext as ServiceOperationEvent;
            if (serviceOperationEvent == null)
            {
                return;
            }

            ServiceOperation operation = ServiceOperations.Instance.ActiveOperation;
            if (operation == null)
            {
                return;
            }

            // The event is removed from the active operation's Events, not from whichever
            // operation is bound to this control.
            operation.Events.Remove(serviceOperationEvent);
        }

        private void PasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled only when the clipboard holds text, and PasteCommandExecuted stores
            // that text as is in the operation's Icon.
            e.CanExecute = Clipboard.ContainsText();
        }

        private void PasteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ServiceOperation operation = ServiceOperations.Instance.ActiveOperation;
            if (operation == null)
            {
                return;
            }

            operation.Icon = Clipboard.GetText();
        }

        private void AllowDrag(object sender, DragDropListEventArgs e)
        {
            var operation = this.DataContext as ServiceOperation;
            // Dragging is refused when no operation is bound or while the bound operation is busy.
            e.CanDo = operation != null && !operation.IsBusy;
        }

        private void AllowDrop(object sender, DragDropListEventArgs e)
        {
            // Only service operation events are accepted as drop items; any other dragged item is
            // refused.
            e.CanDo = e.DragItem is ServiceOperationEvent;
        }

        private void ButtonContinueClick(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }

            var waitUserAction = element.DataContext as WaitUserActivityEvent;
            if (waitUserAction == null)
            {
                return;
            }

            // Continue only clears IsWaiting on the WaitUserActivityEvent bound to the clicked
            // button.
            waitUserAction.IsWaiting = false;
        }

        private void CopyButtonClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as FrameworkElement;
            if (menuItem == null)
            {
                return;
            }

            // The button's DataContext is expected to be a Variable, and its Id is what goes to
            // the clipboard.
            var getValueEvent = menuItem.DataContext as Variable;
            if (getValueEvent == null)
            {
                return;
            }

            Clipboard.SetText(getValueEvent.Id);
        }

        private void VariableMenuOpened(object sender, RoutedEventArgs e)
        {
            var menu = sender as Menu;
            if (menu == null)
            {
                return;
            }

            var menuItem = e.OriginalSource as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            var operation = ServiceOperations.Instance.ActiveOperation;
            if (operation == null)
            {
                return;
            }

            // Several events can expose the same variable, so duplicates are removed with
            // VariableComparer before the submenu is built.
            var variables = operation.GetVariables().Distinct(new VariableComparer()).ToArray();

            // WPF throws if ItemsSource is set while Items already holds directly added entries,
            // so those are cleared the first time. On later openings ItemsSource is already set
            // and is simply replaced.
            if (menuItem.Items.Count > 0 && menuItem.ItemsSource == null)
            {
                menuItem.Items.Clear();
            }

            // Each generated submenu item gets an id string as its DataContext, which
            // VariableClick later reads.
            menuItem.ItemsSource = variables.Select(v => v.Id);
        }

        private void VariableClick(object sender, RoutedEventArgs e)
        {
            // The click comes from the chosen submenu item: its Tag carries the GetParamValueEvent
            // being edited, and its DataContext carries the selected id.
            var menuItem = e.OriginalSource as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            var getValueEvent = menuItem.Tag as GetParamValueEvent;
            if (getValueEvent == null)
            {
                return;
            }

            // If DataContext is not a string, the cast yields null, and VariableId is set to null.
            getValueEvent.VariableId = menuItem.DataContext as string;
        }

        private void CopyVariableCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element == null)
            {
                return;
            }

            var variable = element.DataContext as Variable;
            if (variable == null)
            {
                return;
            }

            Clipboard.SetText(variable.Id);
        }

        private void DeleteOperationCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // When the sender is not an element, CanExecute keeps its default of false.
            var element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }

            e.CanExecute = element.DataContext is ServiceOperation;
        }
        private void DeleteOperationCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }

            var operation = element.DataContext as ServiceOperation;
            if (operation == null)
            {
                return;
            }

            // Removal goes through the ServiceOperations singleton, using the operation bound to
            // the sender and not ActiveOperation.
            ServiceOperations.Instance.RemoveOperation(operation);
        }

        private void EventBorderLoaded(object sender, RoutedEventArgs e)
        {
            var border = sender as Border;
            if (border == null)
            {
                return;
            }

            // Removing the handler before adding it keeps exactly one subscription per border,
            // even if Loaded fires repeatedly when the element re-enters the tree.
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(FrameworkElement.TagProperty, typeof(FrameworkElement)).RemoveValueChanged(border, BorderTagChanged);
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(FrameworkElement.TagProperty, typeof(FrameworkElement)).AddValueChanged(border, BorderTagChanged);
        }

        private void BorderTagChanged(object sender, EventArgs e)
        {
            var border = sender as Border;
            if (border == null)
            {
                return;
            }

            // Any change of Tag, whatever the new value, scrolls this border into view.
            border.BringIntoView();
        }

        private void CommandInterruptExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // Only events that implement IInterruptibleEvent respond; any other DataContext is
            // ignored.
            var interruptibleEvent = element.DataContext as IInterruptibleEvent;
            if (interruptibleEvent == null)
            {
                return;
            }

            interruptibleEvent.Interrupt();
        }
    }
}
