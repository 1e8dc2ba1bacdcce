/*
 * Lists the task manager's events and keeps a usable selection. It republishes the list's
 * selection as SelectedItem, selects the first event on load, and adds events that reuse the last
 * one's plugin settings. When it removes an event, at least one always remains, and it reselects
 * if needed. Adding and closing read TaskManager.Events, so TaskManager must be set first.
 * Dragging is allowed for any item, but only TaskEvent items may be dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.TaskManager.UI.UserControls
{
	public partial class EventsControl
	{
		// Using a DependencyProperty as the backing store for SelectedItem.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty SelectedItemProperty =
			DependencyProperty.Register("SelectedItem", typeof (object), typeof (EventsControl),
			                            new PropertyMetadata(null));

		public static readonly DependencyProperty TaskManagerProperty =
			DependencyProperty.Register("TaskManager", typeof (TaskManager), typeof (EventsControl),
			                            new PropertyMetadata(null));

		public EventsControl()
		{
			InitializeComponent();

			// Only changes whose original source is a ListBox update SelectedItem, so changes
			// bubbling up from other selectors inside the items are ignored. When several items
			// are added at once, the first one wins.
			SelectionChanged += (sender, args) =>
				{
					if(!(args.OriginalSource is ListBox))
						return;
					if(args.AddedItems == null)
						return;

					SelectedItem = args.AddedItems.OfType<object>().FirstOrDefault();
				};
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		public TaskManager TaskManager
		{
			get { return (TaskManager) GetValue(TaskManagerProperty); }
			set { SetValue(TaskManagerProperty, value); }
		}

		/// <summary>
		/// Subscriptions pass straight to LvEvents, so handlers receive the list's own events,
		/// including those that bubble up from inside it.
		/// </summary>
		public event SelectionChangedEventHandler SelectionChanged
		{
			add { LvEvents.SelectionChanged += value; }
			remove { LvEvents.SelectionChanged -= value; }
		}

		private void EventsControlLoaded(object sender, RoutedEventArgs e)
		{
			if (LvEvents == null)
				return;

			if (LvEvents.Items.Count == 0)
				return;

			if (LvEvents.SelectedItem != null)
				return;

			// An existing selection is left alone, and an empty list stays without one.
			LvEvents.SelectedItem = LvEvents.Items[0];
		}

		private void EventOnClose(TaskEvent taskEvent)
		{
			if (TaskManager.Events.Count < 2)
				return;

			TaskManager.Events.Remove(taskEvent);

			// If the removed event held the selection, the first remaining event is selected so
			// that one is always marked.
			if (TaskManager.Events.Any(e => e.IsSelected)
				|| TaskManager.Events.Count == 0)
				return;

			TaskManager.Events[0].IsSelected = true;
		}

		private void EventOnAdd(object sender, RoutedEventArgs e)
		{
			var last = TaskManager.Events.LastOrDefault();
			var tEvent = new TaskEvent
			{
				PluginSettings = last == null ? null : last.PluginSettings
			};
			TaskManager.Events.Add(tEvent);
			tEvent.IsSelected = true;
			LvEvents.ScrollIntoView(tEvent);
		}

		#region commands

		private void CommandCloseCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// The command is disabled while only one event remains, so it can never remove the
			// last one.
			e.CanExecute = (TaskManager.Events.Count > 1);
		}

		private void CommandCloseExecuted(object sender, ExecutedRoutedEventArgs args)
		{
			if (TaskManager.Events.Count < 2)
				return;

			// The event to remove is found through the DataContext of the element that raised the
			// command.
			var element = args.OriginalSource as FrameworkElement;
			if (element == null) return;
			var tEvent = element.DataContext as TaskEvent;
			if (tEvent == null) return;

			TaskManager.Events.Remove(tEvent);

			if (TaskManager.Events.Any(e => e.IsSelected)
				|| TaskManager.Events.Count == 0)
				return;

			TaskManager.Events[0].IsSelected = true;
		}

		#endregion

		#region DragDrop

		private void AllowDrag(object sender, DragDropListEventArgs e)
		{
			e.CanDo = true;
		}

		private void AllowDrop(object sender, DragDropListEventArgs e)
		{
			e.CanDo = (e.DragItem is TaskEvent);
		}

		private void DropComplited(object sender, DragDropListEventArgs e)
		{
		}

		#endregion
	}
}
