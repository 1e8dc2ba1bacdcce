/*
 * Code-behind for the control whose DataContext is one SchedulerEvent, shown with its tasks, sync
 * points and adorners. Sync points are linked in two clicks: the first checked SyncPointControl
 * waits in CurrentSyncPoint and the second joins both into a SchedulerSyncLine of the event, while
 * a clear request removes a point and drops a line left with fewer than two points. After such
 * changes UpdateAdorner refreshes the adorner layer that received its adorners on the first
 * TasksControl load. Other handlers scroll the parent ScrollViewer by the mouse wheel, add group
 * actions to selected tasks, move the event within the scheduler's list and reset finished
 * calendar events.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using System.Collections.Generic;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    public partial class SchedulerEventControl
    {
        /// <summary>
        /// Holds the first SyncPointControl of a pair being linked; null means no selection is
        /// pending.
        /// </summary>
        public static readonly DependencyProperty CurrentSyncPointProperty = DependencyProperty.Register("CurrentSyncPoint", typeof(SyncPointControl), typeof(SchedulerEventControl), new PropertyMetadata(default(SyncPointControl)));

        public SyncPointControl CurrentSyncPoint
        {
            get { return (SyncPointControl) GetValue(CurrentSyncPointProperty); }
            set { SetValue(CurrentSyncPointProperty, value); }
        }

        public SchedulerEventControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Признак того, что Adorner уже добавлен на слой
        /// </summary>
        private bool _adornerPatched = false;
        /// <summary>
        /// With no pending point it unchecks the other sync point controls under the sender and
        /// remembers this one; with a pending point it tries to join the two and clears the pending
        /// selection either way, so the next click starts a new pair.
        /// </summary>
        internal void SyncPointChecked(object sender, RoutedEventArgs e)
        {
            var senderControl = sender as UIElement;
            if (senderControl == null)
                return;
            var syncPointControl = e.OriginalSource as SyncPointControl;
            if (syncPointControl == null)
                return;
            var sender_point = syncPointControl.DataContext as SchedulerSyncPoint;
            if (sender_point == null)
                return;
            var current_point = CurrentSyncPoint == null ? null : CurrentSyncPoint.DataContext as SchedulerSyncPoint;
            // Сброс предыдущего, если был
            if (CurrentSyncPoint != null)
            {
                // Points are joined only when neither lies on a sync line yet, and the second
                // control is then unchecked; if either already belongs to a line, this click only
                // cancels the selection.
                if ((GetSyncLine(CurrentSyncPoint.DataContext as SchedulerSyncPoint) ?? GetSyncLine(sender_point)) == null)
                {
                    ConnectSyncPoints(sender_point, current_point);
                    syncPointControl.IsChecked = false;
                }
                CurrentSyncPoint = null;
                return;
            }
            // Equals on the DataContext keeps controls bound to the same sync point checked, while
            // every other SyncPointControl in the sender's visual tree is reset.
            foreach (var control in senderControl.GetVisualChildren<SyncPointControl>().Where(c => !Equals(c.DataContext, syncPointControl.DataContext)))
                control.IsChecked = false;
            CurrentSyncPoint = syncPointControl;
        }

        /// <summary>
        /// Соединение точек синхронизации
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        private void ConnectSyncPoints(SchedulerSyncPoint point1, SchedulerSyncPoint point2)
        {
            if (point1 == null || point2 == null || point1 == point2)
                return;
            var schedulerEvent = DataContext as SchedulerEvent;
            if (schedulerEvent == null)
                return;
            // A line holding either point is reused, otherwise a new one is made; coming from
            // SyncPointChecked neither point is on a line, so there a new line is always made.
            var syncLine =
                schedulerEvent.SyncLines.FirstOrDefault(sl => sl.SyncPoints.Contains(point1) || sl.SyncPoints.Contains(point2)) ??
                  new SchedulerSyncLine();
            if (!schedulerEvent.SyncLines.Contains(syncLine))
                schedulerEvent.SyncLines.Add(syncLine);
            AddSyncPoint(syncLine, point1);
            AddSyncPoint(syncLine, point2);
            UpdateAdorner();
        }

        /// <summary>
        /// Получение линии синхронизации по точкам синхронизации
        /// </summary>
        /// <param name="syncPoint">Точки синхронизации</param>
        /// <returns>Линия синхронизации</returns>
        private SchedulerSyncLine GetSyncLine(params SchedulerSyncPoint[] syncPoint)
        {
            var schedulerEvent = DataContext as SchedulerEvent;
            if (schedulerEvent == null)
                return null;
            // Matches by reference and returns the first line holding any of the given points, or
            // null when none does or the DataContext is not a SchedulerEvent.
            return schedulerEvent.SyncLines.FirstOrDefault(sl => sl.SyncPoints.Any(sp => syncPoint.Any(s => ReferenceEquals(s, sp))));
        }

        /// <summary>
        /// Добавление точки синхронизации в линию синхронизации
        /// </summary>
        /// <param name="syncLine">Линия синхронизации</param>
        /// <param name="syncPoint">Точка синхронизации</param>
        private void AddSyncPoint(SchedulerSyncLine syncLine, SchedulerSyncPoint syncPoint)
        {
            // Through this method a line gets at most one point per Parent: a point already there,
            // or one whose Parent equals that of a point on the line, is skipped. E.g. two points
            // of the same parent passed to ConnectSyncPoints leave the line with only the first.
            foreach (var point in syncLine.SyncPoints)
            {
                if (Equals(point, syncPoint))
                    return;
                if (Equals(point.Parent, syncPoint.Parent))
                    return;
            }
            syncLine.SyncPoints.Add(syncPoint);
        }

        /// <summary>
        /// The flag is set only after both adorners are added, so a Loaded raised before an adorner
        /// layer exists leaves it false and a later Loaded retries, while a Loaded after success
        /// adds nothing.
        /// </summary>
        private void TasksControlLoaded(object sender, RoutedEventArgs e)
        {
            if (_adornerPatched)
                return;
            if (!(sender is TasksControl))
                return;
            var adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer == null)
                return;
            // Hit testing is off so this adorner does not take mouse input from the controls it
            // covers.
            adornerLayer.Add(new SchedulerEventControlAdorner(this)
            {
                IsHitTestVisible = false
            });
            
            adornerLayer.Add(new TasksAdorner(this));

            _adornerPatched = true;
        }
        private void VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateAdorner();
        }

        /// <summary>
        /// Makes the adorner layer render its adorners again; does nothing while the control has no
        /// adorner layer.
        /// </summary>
        internal void UpdateAdorner()
        {
            // Небходимо перерисовать adorner
            var adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer == null)
                return;
            adornerLayer.Update();
        }

        /// <summary>
        /// Сброс точки синхронизации
        /// </summary>
        /// <param name="sender">элемент-источник события</param>
        /// <param name="e">агрументы события</param>
        private void SyncPointClear(object sender, RoutedEventArgs e)
        {
            if (!(sender is UIElement))
                return;
            var syncPointControl = e.OriginalSource as SyncPointControl;
            if (syncPointControl == null)
                return;
            var syncPoint = syncPointControl.DataContext as SchedulerSyncPoint;
            if (syncPoint == null)
                return;
            var syncLine = GetSyncLine(syncPoint);
            if (syncLine == null)
                return;
            syncLine.SyncPoints.Remove(syncPoint);
            // Верификация
            if (syncLine.SyncPoints.Count < 2)
            {
                // A line left with fewer than two points is emptied and removed from the event,
                // e.g. clearing one point of a two-point line frees the other point too. If the
                // DataContext is not a SchedulerEvent, the emptied line stays and UpdateAdorner is
                // skipped.
                foreach (var point in syncLine.SyncPoints.ToArray())
                    syncLine.SyncPoints.Remove(point);
                var schedulerEvent = DataContext as SchedulerEvent;
                if (schedulerEvent == null)
                    return;
                schedulerEvent.SyncLines.Remove(syncLine);
            }
            UpdateAdorner();
        }

        /// <summary>
        /// Прокрутка родительского ScrollViewer по вращению колесика мыши
        /// </summary>
        /// <param name="sender">Срабатывающий элемент</param>
        /// <param name="e">Объект события колесика мышы</param>
        private void ThisPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Проверка, находится ли мышь над данным объектом
            if (IsMouseOver == false)
                return;
            // Получение шага изменения
            var val = e.Delta/4;            
            // Integer division, then a step of at least 10 in the wheel's direction: Delta 120
            // gives 30, Delta -20 gives -5 raised to -10, and Delta 0 gives 10.
            if (e.Delta < 0 && val > -10)
                val = -10;
            else if(e.Delta >= 0 && val < 10)
                val = 10;
            // Получение родительского окна для проматывания
            var parent = this.GetVisualParent<ScrollViewer>();
            if (parent == null)
                return;            
            // A positive step lowers the offset, so turning the wheel forward scrolls up; marking
            // the event handled keeps handlers that skip handled events from scrolling again.
            parent.ScrollToVerticalOffset(parent.VerticalOffset-val);
            // Действие обработано
            e.Handled = true;
        }

        /// <summary>
        /// Adds the group action bound to the clicked element to the event's GroupActions and its
        /// Id to each selected task; with no task selected nothing changes, so the event never gets
        /// the action alone.
        /// </summary>
        private void AddGroupAction(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null)
                return;
            var action = element.DataContext as SchedulerGroupAction;
            if (action == null)
                return;
            var schedulerEvent = DataContext as SchedulerEvent;
            if (schedulerEvent == null)
                return;
            var tasks = TasksControl.SelectedTasks.ToArray();
            if (tasks.Length == 0)
                return;
            schedulerEvent.GroupActions.Add(action);
            foreach (var task in tasks)
                task.GroupActions.Add(action.Id);
        }

        // Обработка перемещения события
        private void MoveDownExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var sevent = DataContext as SchedulerEvent;
            if (sevent == null)
                return;
            var scheduler = sevent.GetParent<Model.Scheduler>();
            if (scheduler == null)
                return;
            // Removing first shifts the next event into index, so inserting at index + 1 puts this
            // one just after it, e.g. from index 2 of 5 to index 3.
            var index = scheduler.Events.IndexOf(sevent);
            if (index == scheduler.Events.Count - 1)
                return;
            scheduler.Events.Remove(sevent);
            scheduler.Events.Insert(index + 1, sevent);
        }

        private void MoveUpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var sevent = DataContext as SchedulerEvent;
            if (sevent == null)
                return;
            var scheduler = sevent.GetParent<Model.Scheduler>();
            if (scheduler == null)
                return;
            // Removing and inserting at index - 1 swaps this event with the previous one; at index
            // 0 it stays put.
            var index = scheduler.Events.IndexOf(sevent);
            if (index == 0)
                return;
            scheduler.Events.Remove(sevent);
            scheduler.Events.Insert(index - 1, sevent);
        }

        /// <summary>
        /// Allows moving down only for events that are neither time nor calendar events and not
        /// last; MoveDownExecuted checks only the position, so the type rule holds through this
        /// check.
        /// </summary>
        private void MoveDownCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            var sevent = DataContext as SchedulerEvent;
            if (sevent == null)
                return;
            // Отсуствие возможности сдвига для событий по времени
            if (sevent.IsTimeEvent || sevent.IsCalendarEvent)
                return;
            var scheduler = sevent.GetParent<Model.Scheduler>();
            if (scheduler == null)
                return;
            var index = scheduler.Events.IndexOf(sevent);
            if (index == scheduler.Events.Count - 1)
                return;
            e.CanExecute = true;
        }

        /// <summary>
        /// Allows moving up by the same rules as MoveDownCanExecute, with the first position as the
        /// limit.
        /// </summary>
        private void MoveDownUpExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            var sevent = DataContext as SchedulerEvent;
            if (sevent == null)
                return;
            // Отсуствие возможности сдвига для событий по времени
            if (sevent.IsTimeEvent || sevent.IsCalendarEvent)
                return;
            var scheduler = sevent.GetParent<Model.Scheduler>();
            if (scheduler == null)
                return;
            var index = scheduler.Events.IndexOf(sevent);
            if (index == 0)
                return;
            e.CanExecute = true;
        }

        // Обработка сброса события
        private void ResetEventClick(object sender, RoutedEventArgs e)
        {
            var element = sender as Button;
            if (element == null)
                return;
            var sevent = element.DataContext as SchedulerEvent;
            if (sevent == null)
                return;
            // Принудительный сброс статуса события, если это разрешено
            // Разрешено только для завершённых событий по календарю,
            // дата и время которых ещё не прошли
            if (!sevent.IsCalendarEvent)
                return;
            // The time of day is checked only on the current date, so a later date is never
            // blocked by its time.
            if (sevent.CalendarDate.Date < DateTime.Now.Date)
                return;
            // E.g. at 14:00, a finished calendar event for today at 13:00 stays finished, while
            // one for today at 15:00 or tomorrow at 09:00 can be reset.
            if (sevent.CalendarDate.Date == DateTime.Now.Date && sevent.TimeOfDay < DateTime.Now.TimeOfDay)
                return;
            if (sevent.Status != SchedulerEventStatus.Finished)
                return;
            EventsLogger.Info(this, "Сброс календарного события по кнопке...");
            sevent.Reset();
        }
    }
}
