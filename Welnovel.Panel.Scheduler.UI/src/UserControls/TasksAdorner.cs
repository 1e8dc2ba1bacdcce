/*
 * An adorner attached to a SchedulerEventControl that can paint colored markers beside the task
 * rows of a DataGrid. DrawAction finds the column tagged with a fixed id, orders a group action's
 * tasks by their position in the event's task list, and draws one filled rectangle per task cell.
 * Positions are translated into the adorned element's coordinates, and each action index gets its
 * own horizontal lane.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.UI.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    public class TasksAdorner : Adorner
    {
        private readonly SchedulerEventControl _adornedElement;

        /// <summary>
        /// _adornedElement is null when the element is not a SchedulerEventControl.
        /// </summary>
        public TasksAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _adornedElement = adornedElement as SchedulerEventControl;
            IsHitTestVisible = true;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
        }

        private void DrawAction(int index, SchedulerGroupAction action, DataGrid grid, DrawingContext context,
            SchedulerEvent @event)
        {
            var tasks = action.Tasks;
            if (tasks.Count == 0)
                return;
            var column =
                grid.Columns.FirstOrDefault(
                    c => c.GetValue(ColumnId.IdProperty) as string == "0343e274-ff52-49e4-ba8b-5811b293aec3");
            if (column == null)
                return;
            // Index is the task's position in the event's Tasks. A task absent from that list gets
            // -1 and sorts first.
            var tasksIndexes = tasks.Select(t => new {Task = t, Index = @event.Tasks.IndexOf(t)}).OrderBy(t => t.Index).ToArray();
            if (tasksIndexes.Length == 0)
                return;
            // The first and last cells only guard the drawing: if either row has no generated
            // content, nothing is drawn.
            var firstCell = column.GetCellContent(tasksIndexes.FirstOrDefault().Task);
            var lastCell = column.GetCellContent(tasksIndexes.LastOrDefault().Task);
            if (firstCell == null || lastCell == null)
                return;
            // On a little-endian machine, reversing puts the most significant byte first. So a
            // 32-bit ColorId of 0xFF112233 yields alpha 0xFF, red 0x11, green 0x22 and blue 0x33.
            var color = Enumerable.Reverse(BitConverter.GetBytes(action.ColorId)).ToArray();
            var brush = new SolidColorBrush(Color.FromArgb(color[0], color[1], color[2], color[3]));
            foreach (var task in tasksIndexes)
            {
                var cell = column.GetCellContent(task.Task);
                // This returns rather than continues, so a missing cell stops drawing for every
                // later task of this action.
                if (cell == null)
                    return;

                var pen = new Pen(brush, 1);
                // The rectangle spans from the cell's top to one unit below its bottom, and from
                // index*22 to index*22+20 horizontally. This gives each action a 20-unit bar in a
                // 22-unit lane; for example, index 2 covers 44 to 64.
                context.DrawRectangle(
                    brush,
                    pen,
                    new Rect(cell.TranslatePoint(new Point(index*22, 0),
                        _adornedElement),
                        cell.TranslatePoint(
                            new Point(index*22 + 20, cell.ActualHeight + 1),
                            _adornedElement)
                        ));
            }
        }
    }
}
