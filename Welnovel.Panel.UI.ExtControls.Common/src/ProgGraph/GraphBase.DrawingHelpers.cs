/*
 * Extension helpers that draw a point array as a single StreamGeometry figure, closed for
 * DrawPolygon and open for DrawPolyline, plus a factory for a brush that fades upward.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Panel.UI.ExtControls.Common.ProgGraph
{
    public static class DrawingHelper
    {
        public static void DrawPolygon(this DrawingContext drawingContext, Brush brush, Pen pen,
            Point[] points, FillRule fillRule)
        {
            DrawPolygonOrPolyline(drawingContext, brush, pen, points, fillRule, true);
        }

        public static void DrawPolyline(this DrawingContext drawingContext, Brush brush, Pen pen,
            Point[] points, FillRule fillRule)
        {
            DrawPolygonOrPolyline(drawingContext, brush, pen, points, fillRule, false);
        }

        /// <summary>
        /// Both variants mark the figure as filled, so DrawPolyline still fills the area its points
        /// enclose when a brush is given; only the closing edge differs. The list needs at least
        /// one point, since points[0] opens the figure.
        /// </summary>
        private static void DrawPolygonOrPolyline(this DrawingContext drawingContext, Brush brush, Pen pen,
            IList<Point> points, FillRule fillRule, bool drawPolygon)
        {
            StreamGeometry geom = new StreamGeometry
            {
                FillRule = fillRule
            };

            using (StreamGeometryContext ctx = geom.Open())
            {
                ctx.BeginFigure(points[0], true /* isFilled */, drawPolygon);
                // Every later point is stroked, with no smooth joins.
                ctx.PolyLineTo(points.Skip(1).ToArray(), true, false);
            }

            drawingContext.DrawGeometry(brush, pen, geom);
        }
    }

    internal static class BrushHelper
    {
        public static Brush Create(Color color)
        {
            return new LinearGradientBrush(
                new GradientStopCollection(new[]
                                               {
                                                   new GradientStop(color, 0.0),
                                                   new GradientStop(Colors.Transparent, 1.5),
                                               }))
                       {
                           // StartPoint at y = 1 and EndPoint at y = 0 run the gradient from the
                           // given color at the bottom toward transparent at the top. The
                           // transparent stop sits at offset 1.5, so the top edge at offset 1.0 is
                           // only two thirds of the way to transparent.
                           StartPoint = new Point(1.0, 1.0),
                           EndPoint = new Point(1.0, 0.0)
                       };
        }
    }
}
