/*
 * A Selector whose containers, EventSelectorItem presenters, report left mouse presses to their
 * owner, which marks that container selected, clears the others and sets SelectedItem to the
 * pressed item's data. Whenever the selection changes or the control loads, the selector searches
 * the selected event's container for a TasksControl implementing ICommandSourceControl and
 * publishes it through CommandSourceControl. A custom automation peer exposes each container to UI
 * Automation as a list item.
 */
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// Reports containers to UI Automation with a fixed class name and the ListItem control type.
    /// </summary>
    class EventSelectorWrapperAutomationPeer : FrameworkElementAutomationPeer
    {
        public EventSelectorWrapperAutomationPeer(EventSelectorItem owner)
            : base(owner)
        { }

        protected override string GetClassNameCore()
        {
            return "EventSelectorItem";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ListItem;
        }
    }

    class EventSelectorItem : ContentPresenter
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(EventSelectorItem), new PropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool) GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Owner back-reference, set when the selector creates the container; HandleMouseButtonDown
        /// calls it without a null check, so it must be set before any press.
        /// </summary>
        public static readonly DependencyProperty EventSeletorProperty = DependencyProperty.Register("EventSeletor", typeof(EventSelector), typeof(EventSelectorItem), new PropertyMetadata(null));

        public EventSelector EventSeletor
        {
            get { return (EventSelector)GetValue(EventSeletorProperty); }
            set { SetValue(EventSeletorProperty, value); }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new EventSelectorWrapperAutomationPeer(this);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The owner is notified in the tunnelling preview phase, before child controls see the
            // press, and only then does the base handler run.
            HandleMouseButtonDown(MouseButton.Left);
            base.OnPreviewMouseLeftButtonDown(e);
        }

        void HandleMouseButtonDown(MouseButton mouseButton)
        {
            EventSeletor.NotifyItemMouseDown(this);
        }
    }

    class EventSelector : Selector
    {
        public static readonly DependencyProperty CommandSourceControlProperty = DependencyProperty.Register("CommandSourceControl", typeof(ICommandSourceControl), typeof(EventSelector), new PropertyMetadata(null));
        public ICommandSourceControl CommandSourceControl
        {
            get { return (ICommandSourceControl)GetValue(CommandSourceControlProperty); }
            set { SetValue(CommandSourceControlProperty, value); }
        }

        public EventSelector()
        {
            // At load the initially selected event's container can exist, so the command source is
            // resolved once more.
            Loaded += (sender, args) => UpdateCommandSource(SelectedItem as SchedulerEvent);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // With several added items the last SchedulerEvent wins; other item types are ignored,
            // and a removal-only change leaves CommandSourceControl as it was.
            SchedulerEvent @event = e.AddedItems.OfType<SchedulerEvent>().LastOrDefault();
            UpdateCommandSource(@event);
            base.OnSelectionChanged(e);
        }

        private void UpdateCommandSource(SchedulerEvent @event)
        {
            if (@event == null)
            {
                return;
            }
            // The container is null when it hasn't been generated yet, and the previous command
            // source is then kept.
            DependencyObject container = ItemContainerGenerator.ContainerFromItem(@event);
            if (container == null)
            {
                return;
            }
            // Takes the first TasksControl in the container's visual tree that implements
            // ICommandSourceControl; if none is found the property becomes null.
            ICommandSourceControl source = container.GetVisualChildren<TasksControl>().OfType<ICommandSourceControl>().FirstOrDefault();
            CommandSourceControl = source;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each container gets a back-reference so its mouse handler can reach this selector.
            return new EventSelectorItem{EventSeletor = this};
        }

        internal void NotifyItemMouseDown(EventSelectorItem item)
        {
            // Items holds data items, so the generated container of each item is looked up and
            // cleared.
            foreach (var eventSelectorItem in Items.Cast<object>().Select(i => ItemContainerGenerator.ContainerFromItem(i))
                         .OfType<EventSelectorItem>().Where(i => !Equals(i, item)))
            {
                eventSelectorItem.IsSelected = false;
            }
            item.IsSelected = true;
            // Setting SelectedItem goes through the Selector's selection logic, which calls
            // OnSelectionChanged and so refreshes CommandSourceControl.
            SelectedItem = item.DataContext;
        }
    }
}
