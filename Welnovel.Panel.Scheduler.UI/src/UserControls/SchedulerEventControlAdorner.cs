/*
 * Draws connector lines on top of the adorned element between visuals that share a sync line,
 * doing all the work in OnRender. A first pass collects DataGridRowHeader children whose
 * AnalysisTask's last sync point has a SyncLineId, groups them by that id and links each later
 * header to the group's first one with a polyline. A second pass collects SyncPointControl
 * children whose SchedulerSyncPoint has a SyncLine, groups them by that line and chains them in
 * order with Bezier curves. GetSyncPointCenter maps every control's center into the adorned
 * element's coordinates, so all points share the drawing context's space.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class SchedulerEventControlAdorner : Adorner
    {
        #region Constants

        /// <summary>
        /// Opaque color used both to fill the geometry and, through a 5-unit pen, to stroke it.
        /// </summary>
        private static readonly Color Color = Color.FromArgb(255, 32, 75, 149);

        #endregion

        #region Fields

        private readonly UIElement _adornedElement;

        #endregion

        public SchedulerEventControlAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _adornedElement = adornedElement;
        }

        #region Protected methods
        
        protected override void OnRender(DrawingContext drawingContext)
        {
            var dummy = new SolidColorBrush(Color);
            var pen = new Pen(dummy, 5.0);

            // Headers are taken in visual-tree order, and GroupBy keeps that order, so the first
            // header of each group is the one met first.
            var headersWithTask =
                _adornedElement.GetVisualChildren<DataGridRowHeader>()
                    .Distinct()
                    .Select(h => new {Header = h, Task = h.DataContext as AnalysisTask})
                    .Where(e => (e.Task != null) && (e.Task.SyncPoints.Last().SyncLineId != null))
                    .Select(e => new {e.Header, e.Task, ConnectorId = e.Task.SyncPoints.Last().SyncLineId})
                    .ToArray();

            foreach (var grouped in headersWithTask.GroupBy(e => e.ConnectorId))
            {
                // prevCenter is never advanced in this loop, so every later header is joined to
                // the first header of its group, forming a star rather than a chain.
                var prevCenter = GetSyncPointCenter(grouped.First().Header);
                foreach (var e in grouped.Skip(1))
                {
                    var center = GetSyncPointCenter(e.Header);
                    // Adding half the header width moves the point from the header's center to its
                    // right edge; the start point gets the same offset using the current header's
                    // width.
                    var x = center.X + e.Header.ActualWidth/2;
                    var lineShape = new SyncLineShape
                    {
                        X1 = prevCenter.X + e.Header.ActualWidth / 2,
                        Y1 = prevCenter.Y,
                        X2 = x,
                        Y2 = center.Y,
                        Orientation1 = ConnectorOrientation.Left,
                        Orientation2 = ConnectorOrientation.Left,
                        GeometryType = GeometryType.PolyLine
                    };
                    drawingContext.DrawGeometry(dummy, pen, lineShape.Geometry);

                }
            }

            // Distinct compares the anonymous pairs by value, so a control returned twice is drawn
            // once.
            var syncPointsWithSyncLine =
                _adornedElement.GetVisualChildren<SyncPointControl>()
                    .Select(spc => new {Control = spc, SyncPoint = spc.DataContext as SchedulerSyncPoint})
                    .Distinct().Where(sp => sp.SyncPoint.SyncLine != null).ToArray();


            // Each SyncLine object forms one group, and its sync points are joined one after
            // another in visual-tree order.
            foreach (var grouped in syncPointsWithSyncLine.GroupBy(sp => sp.SyncPoint.SyncLine))
            {
                var firstGrouped = grouped.First();
                var prevCenter = GetSyncPointCenter(firstGrouped.Control);

                foreach (var e in grouped.Skip(1))
                {
                    var center = GetSyncPointCenter(e.Control);

                    var lineShape = new SyncLineShape
                    {
                        X1 = prevCenter.X,
                        Y1 = prevCenter.Y + 11,
                        X2 = center.X,
                        Y2 = center.Y - 11,
                        Orientation1 = ConnectorOrientation.Bottom,
                        Orientation2 = ConnectorOrientation.Top,
                        GeometryType = GeometryType.Bezier
                    };
                    drawingContext.DrawGeometry(dummy, pen, lineShape.Geometry);

                    // Advancing prevCenter makes A→B→C a chain of two curves instead of two curves
                    // from A.
                    prevCenter = center;
                    firstGrouped = e;
                }

            }
        }

        /// <summary>
        /// Takes the control's own midpoint and translates it into AdornedElement coordinates; e.g.
        /// a 20×10 control gives local (10, 5) before translation.
        /// </summary>
        private Point GetSyncPointCenter(FrameworkElement control)
        {
            return
                control.TranslatePoint(new Point(control.ActualWidth/2, control.ActualHeight/2), AdornedElement);
        }

        #endregion
    }
}
