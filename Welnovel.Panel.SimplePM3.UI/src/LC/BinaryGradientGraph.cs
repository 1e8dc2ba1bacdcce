/*
 * Draws a two-component gradient as a filled area chart. The span from the ready section to the
 * preparing section is painted in the A colour, and the B percentage profile is filled over it in
 * the B colour, so the band above the B curve reads as A. White vertical lines mark the time of
 * each outline point, and labels below the analysis section name both components.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welnovel.Panel.UI.ExtControls.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    public class BinaryGradientGraph : GradientGraphBase
    {
        protected override void DrawGraph(DrawingContext context)
        {
            var gradients = new GradientsBinary(Param);
            if (gradients.Count == 0)
            {
                return;
            }

            // The A rectangle must be drawn before the B polygon; drawing it afterwards would
            // cover the B area.
            context.DrawRectangle(ABrush, new Pen(ABrush, 1),
                new Rect(ReadySection.LastBounds.TopLeft, PreparingSection.LastBounds.BottomRight));

            // B is already a percentage, so the vertical scale is fixed at 100 instead of being
            // taken from the data.
            var points = GetPoints(gradients.Select(g => new GradientPoint(g.Time, g.B)).ToArray(), 100);
            DrawingHelper.DrawPolygon(context, BBrush, new Pen(Brushes.White, 2.0),
                points.ToArray(), FillRule.Nonzero);
            DrawLabels(context);
        }

        private void DrawLabels(DrawingContext context)
        {
            //Рисуем. Если нет имени, то ставим атоматом "A" или "B"
            var aText = new TextRender(this, null).GetFormattedText("A", TextAlignment.Left);
            aText.SetForegroundBrush(Brushes.White);
            var aParam = Param.Owner.Params[Param.Id.DeviceId, Param.Id.DeviceNumber, "AName"];
            var bParam = Param.Owner.Params[Param.Id.DeviceId, Param.Id.DeviceNumber, "BName"];

            // Labels start 10 units right of and 15 below the analysis section's bottom-left
            // corner. DrawText returns the point after its label plus 5 units, so B follows A on
            // the same line.
            var p = new Point(AnalysisSection.LastBounds.Left + 10, AnalysisSection.LastBounds.Bottom + 15);
            p = DrawText(context, string.Format("{0}", aParam != null ? (object)aParam.Assigned : "A"), p,
                Brushes.White, ABrush, 5);
            p = DrawText(context, string.Format("{0}", bParam != null ? (object)bParam.Assigned : "B"), p,
                Brushes.White, BBrush, 5);
        }

        protected override void DrawAnalysisTimeLine(DrawingContext context)
        {
            var yTop = ActualHeight - 17;
            var gradients = new GradientsBinary(Param);
            var linePoints = GetPoints(gradients.Select(g => new GradientPoint(g.Time, g.B)).ToArray()).ToList();


            // Only X coordinates are used, so the scale passed to GetPoints has no effect here.
            // The lines include the outline corners at the ready and preparing edges, and an empty
            // step list draws none.
            foreach (var x in linePoints.Select(p => p.X))
            {
                context.DrawLine(new Pen(Brushes.White, 2.0), new Point(x, yTop), new Point(x, 1));
            }
        }

        public override bool HasProgramming
        {
            // A single step is a flat line, so programming counts only from two steps.
            get { return new GradientsBinary(Param).Count > 1; }
        }
    }
}
