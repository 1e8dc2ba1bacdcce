/*
 * Draws a four-solvent gradient program as stacked percentage bands over time, then labels the
 * solvents and marks each step time with a vertical line. DrawGraph fills the background with the
 * A colour. It then draws cumulative polygons from tallest to shortest so each smaller band sits
 * on top. Each drawing method builds a new Gradients from Param, so the picture follows the
 * Param's current value.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welnovel.Panel.UI.ExtControls.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    public class QuaternaryGradientGraph : GradientGraphBase
    {
        protected override void DrawGraph(DrawingContext context)
        {
            var gradients = new Gradients(Param);
            // With no steps nothing is drawn, not even the background or the labels.
            if (gradients.Count == 0) return;

            // The A-coloured rectangle from the ready section to the preparing section shows
            // whatever share B, C and D leave, since A has no polygon of its own.
            context.DrawRectangle(ABrush, new Pen(ABrush, 1),
                                  new Rect(ReadySection.LastBounds.TopLeft, PreparingSection.LastBounds.BottomRight));

            var pointsA =
                GetPoints(
                    gradients.Select(
                        g => new GradientPoint(g.Time, g.D)).ToArray(), 100);

            var pointsB =
                GetPoints(
                    gradients.Select(
                        (g, i) => new GradientPoint(g.Time, g.C + gradients[i].D)).ToArray(), 100);

            // The outlines are cumulative: for B 20, C 10 and D 5 they reach 5, 15 and 35, so from
            // the bottom the bands are D, C and B, and the remaining 65 is the A background.
            var pointsC = GetPoints(
                    gradients.Select(
                        (g, i) => new GradientPoint(g.Time, g.B + gradients[i].D + gradients[i].C)).ToArray(), 100);

            // Drawn largest first; the reverse order would hide the smaller bands under the larger
            // ones.
            DrawingHelper.DrawPolygon(context, BBrush, new Pen(Brushes.White, 2), pointsC.ToArray(), FillRule.EvenOdd);
            DrawingHelper.DrawPolygon(context, CBrush, new Pen(Brushes.White, 2), pointsB.ToArray(), FillRule.EvenOdd);
            DrawingHelper.DrawPolygon(context, DBrush, new Pen(Brushes.White, 2), pointsA.ToArray(), FillRule.EvenOdd);

            DrawLabels(context);
        }

        private void DrawLabels(DrawingContext context)
        {
            // This text is formatted but never drawn.
            new TextRender(this, null).GetFormattedText("A", TextAlignment.Left).SetForegroundBrush(Brushes.White);

            // Display names are looked up on the same device number as the program Param; any
            // missing name falls back to its letter.
            var a = Param.Owner.Params[Param.Id.DeviceId, Param.Id.DeviceNumber, "AName"];
            var b = Param.Owner.Params[Param.Id.DeviceId, Param.Id.DeviceNumber, "BName"];
            var c = Param.Owner.Params[Param.Id.DeviceId, Param.Id.DeviceNumber, "CName"];
            var d = Param.Owner.Params[Param.Id.DeviceId, Param.Id.DeviceNumber, "DName"];

            var pos = new Point(AnalysisSection.LastBounds.Left + 10, AnalysisSection.LastBounds.Bottom + 15);

            // Each DrawText returns the next position, so the four labels run left to right below
            // the analysis section.
            pos = DrawText(context, string.Format("{0}", a != null ? a.Assigned : "A"), pos, Brushes.White, ABrush, 5, 0);
            pos = DrawText(context, string.Format("{0}", b != null ? b.Assigned : "B"), pos, Brushes.White, BBrush, 5, 0);
            pos = DrawText(context, string.Format("{0}", c != null ? c.Assigned : "C"), pos, Brushes.White, CBrush, 5, 0);

            DrawText(context, string.Format("{0}", d != null ? d.Assigned : "D"), pos, Brushes.White, DBrush, 0, 0);
        }

        protected override void DrawAnalysisTimeLine(DrawingContext context)
        {
            var labelPos = ActualHeight - 17;

            // Only each point's X is used, so the A values do not affect the lines, which run from
            // 17 units above the bottom up to the top.
            foreach (var x in GetPoints(new Gradients(Param).Select(g => new GradientPoint(g.Time, g.A)).ToArray(), 100).Select(p => p.X))
            {
                context.DrawLine(new Pen(Brushes.White, 2), new Point(x, labelPos), new Point(x, 1));
            }
            
        }

        public override bool HasProgramming
        {
            // A single-step program counts as having no programming.
            get { return new Gradients(Param).Count > 1; }
        }

    }
}
