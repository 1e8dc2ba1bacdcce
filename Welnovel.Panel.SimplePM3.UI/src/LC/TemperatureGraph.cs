/*
 * Draws a temperature program from TemperatureParams as an area filled in the A colour, with white
 * vertical lines at the time of each outline point. Ready and preparing show the first
 * temperature. Programming needs more than one step.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    public class TemperatureGraph : GradientGraphBase
    {
        protected override void DrawGraph(DrawingContext context)
        {
            var gradients = new TemperatureParams(Param);
            if (gradients.Count == 0)
            {
                return;
            }


            // Scaling uses the highest temperature in the list, so that step always touches the
            // section top. For example, with 30 and 60, the 30 step sits halfway up.
            var points = GetPoints(gradients.Select(g => new GradientPoint(g.Time, g.Temperature)).ToArray(),
                gradients.Max(g => g.Temperature));
            DrawingHelper.DrawPolygon(context, ABrush, new Pen(Brushes.White, 2.0),
                points.ToArray(), FillRule.Nonzero);
        }

        protected override void DrawAnalysisTimeLine(DrawingContext context)
        {
            var yTop = ActualHeight - 17;
            var gradients = new TemperatureParams(Param);
            // The lines take only X from the outline, so the default scale of 100 does not move
            // them.
            var linePoints = GetPoints(gradients.Select(g => new GradientPoint(g.Time, g.Temperature)).ToArray()).ToList();


            foreach (var x in linePoints.Select(p => p.X))
            {
                context.DrawLine(new Pen(Brushes.White, 2.0), new Point(x, yTop), new Point(x, 1));
            }
        }

        public override bool HasProgramming
        {
            get { return new TemperatureParams(Param).Count > 1; }
        }
    }
}
