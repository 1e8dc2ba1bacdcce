/*
 * Base for the LC program graphs. It lays out five sections (enter, ready, analysis, preparing and
 * exit) and turns a list of time/value steps into a closed polygon in screen coordinates, which
 * the subclasses fill in DrawGraph and reuse for DrawAnalysisTimeLine. Point positions are scaled
 * by the analysis section's LastBounds, and the polygon ends are pinned to the ready and preparing
 * sections' bounds. DrawStart marks elapsed time and the end of the analysis, and DrawText lays
 * labels out from left to right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welnovel.Panel.SimplePM3.UI.Properties;
using Welnovel.Panel.UI.ExtControls.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    public abstract class GradientGraphBase : GraphBase
    {
        #region Protected Fields

        /// <summary>
        /// These references let drawing code read each section's LastBounds. They are assigned in
        /// RecomposeSections.
        /// </summary>
        protected PassiveSection EnterSection;
        protected PassiveSection ReadySection;
        protected ActiveSection AnalysisSection;
        protected PassiveSection PreparingSection;
        protected PassiveSection ExitSection;

        #endregion Protected Fields

        #region Protected Constructors

        protected GradientGraphBase()
        {
            RecomposeSections();
        }

        #endregion Protected Constructors

        #region Private Methods

        private void RecomposeSections()
        {
            // Each assignment inside the initializer both stores the section in its field and adds
            // it to Sections, in the order enter, ready, analysis, preparing, exit. Only the
            // analysis section is an ActiveSection.
            Sections.AddRange(new SectionBase[]
                {
                    EnterSection = new PassiveSection
                        {
                            Background = DefaultSectionBrush
                        },
                    ReadySection = new PassiveSection
                        {
                            Name = Properties.Resources.GradientGraphBase_Ready,
                            Background = DefaultSectionBrush
                        },
                    AnalysisSection = new ActiveSection
                        {
                            Background = DefaultSectionBrush,
                            Name = Properties.Resources.GradientGraphBase_Analysis
                        },
                    PreparingSection = new PassiveSection
                        {
                            Name = Properties.Resources.GradientGraphBase_Preparing,
                            Background = DefaultSectionBrush
                        },
                    ExitSection = new PassiveSection
                        {
                            Background = DefaultSectionBrush
                        }
                });
        }

        #endregion Private Methods

        #region Protected Methods

        /// <summary>
        /// The tooltip shows the full analysis time, whatever x position is hovered.
        /// </summary>
        protected override double GetTooltipTime(double x)
        {
            return AnalysisTime;
        }

        /// <summary>
        /// A single coefficient of 1.0 is returned, whatever sections are passed.
        /// </summary>
        protected override double[] GetFreeSectionsCoeffs(SectionBase[] sections)
        {
            return new[] { 1.0 };
        }

        /// <summary>
        /// Рассчитывает положение реальных точек на графике.
        /// </summary>
        /// <param name="gradients">Ступеньки градиента.</param>
        /// <param name="maxValue">Максимальное значение.</param>
        protected IList<Point> GetPoints(GradientPoint[] gradients, double maxValue = 100)
        {
            // Steps first become a polyline in (time, value) units, starting at time 0 with the
            // first value.
            var normalPoints = new List<Point>();
            if (gradients.Length == 0)
            {
                return normalPoints;
            }

            normalPoints.Add(new Point(0, gradients[0].Percents));

            foreach (var g in gradients)
            {
                // Each point takes the larger of its own time and the previous X, so X never moves
                // backwards. A step past AnalysisTime is replaced by the point where its segment
                // reaches AnalysisTime. For example, with AnalysisTime 10 and steps (0,20),
                // (5,60), (15,100), the points are (0,20), (0,20), (5,60) and then (10,80),
                // because (10-5)*40/10+60 = 80. Any later step reproduces (10,80). The previous X
                // is at most AnalysisTime and the step time exceeds it, so CalcCrossPoint never
                // divides by zero here.
                var last = normalPoints.Last();
                var p = new Point(Math.Max(g.Time, last.X), g.Percents);
                if (g.Time > AnalysisTime)
                {
                    normalPoints.Add(CalcCrossPoint(new[] { last, p }, AnalysisTime));
                }
                else
                {
                    normalPoints.Add(p);
                }
            }

            // This carries the last value flat to the end of the analysis, so the outline reaches
            // the section's right edge.
            normalPoints.Add(new Point(AnalysisTime, normalPoints.Last().Y));

            // Screen Y grows downward, so values are subtracted from the section bottom, and
            // maxValue maps to the section top. With a height of 200 and maxValue 100, a value of
            // 80 lands 160 units above the bottom.
            var yCoeff = AnalysisSection.LastBounds.Height / maxValue;
            var xCoeff = AnalysisSection.LastBounds.Width / AnalysisTime;
            normalPoints = normalPoints.Select(p =>
            new Point(AnalysisSection.LastBounds.Left + p.X * xCoeff,
                      AnalysisSection.LastBounds.Bottom - p.Y * yCoeff)).ToList();

            // The outline is closed as a polygon. It rises from the ready section's bottom-left
            // corner to the first value, runs through the analysis points, returns to the first
            // value across the preparing section and drops to that section's bottom-right corner.
            // Ready and preparing therefore show the starting level.
            var linePoints = new List<Point>();
            linePoints.Add(ReadySection.LastBounds.BottomLeft);
            linePoints.Add(new Point(ReadySection.LastBounds.Left, normalPoints[0].Y));
            linePoints.AddRange(normalPoints);
            linePoints.Add(new Point(PreparingSection.LastBounds.Left, normalPoints[0].Y));
            linePoints.Add(new Point(PreparingSection.LastBounds.Right, normalPoints[0].Y));
            linePoints.Add(PreparingSection.LastBounds.BottomRight);
            return linePoints;
        }

        protected Point DrawText(DrawingContext context, string text, Point point,
            Brush foregrounBrush = null, Brush backgroundBrush = null, double xDelta = 0, double yDelta = 0)
        {
            // Missing brushes default to black text on a transparent background.
            backgroundBrush = backgroundBrush ?? Brushes.Transparent;
            foregrounBrush = foregrounBrush ?? Brushes.Black;

            var fText = new TextRender(this, null).GetFormattedText(text, TextAlignment.Left);
            fText.SetForegroundBrush(foregrounBrush);
            // The background rectangle is sized to the text and drawn first, so the text stays on
            // top. The returned point is the text's right edge plus xDelta on the same line, which
            // is where the next label starts.
            context.DrawRectangle(backgroundBrush, new Pen(backgroundBrush, 1),
                new Rect(point, new Size(fText.Width, fText.Height)));
            context.DrawText(fText, point);
            fText.SetForegroundBrush(foregrounBrush);
            return new Point(point.X + fText.Width + xDelta, point.Y);
        }

        /// <summary>
        /// This is linear interpolation: it returns the point whose X equals time on the line
        /// through points[0] and points[1], so those two points must have different X.
        /// </summary>
        protected static Point CalcCrossPoint(Point[] points, double time)
        {
            var x1 = points[0].X;
            var y1 = points[0].Y;
            var x2 = points[1].X;
            var y2 = points[1].Y;

            var xval = time;
            var yval = (xval - x1) * (y2 - y1) / (x2 - x1) + y1;
            return new Point(xval, yval);
        }

        protected override void DrawStart(DrawingContext context)
        {
            // When the analysis time is zero the scale is 0, so the start line stays at the left
            // edge. Otherwise elapsed time is scaled and clamped to the right edge; for example, a
            // width of 400, AnalysisTime 20 and ElapsedTime 5 give Left + 100.
            var coeff = AnalysisTime < double.Epsilon ? 0.0 : AnalysisSection.LastBounds.Width / AnalysisTime;
            var xLeft = Math.Min(
                AnalysisSection.LastBounds.Left + ElapsedTime * coeff,
                AnalysisSection.LastBounds.Right);
            context.DrawLine(new Pen(StartBrush, 3),
                new Point(xLeft, 0), new Point(xLeft, ActualHeight));
            // The stop line is always drawn at the end of the analysis section.
            xLeft = AnalysisSection.LastBounds.Right;
            context.DrawLine(new Pen(StopBrush, 3),
                new Point(xLeft, 0), new Point(xLeft, ActualHeight));
        }

        /// <summary>
        /// Rebuild does nothing, because the sections are built once in the constructor.
        /// </summary>
        public override void Rebuild() { }

        #endregion Protected Methods

        #region Protected Properties

        /// <summary>
        /// One program step holds a time and a value. The value's unit depends on the subclass
        /// (percent, flow or temperature), and GetPoints scales it by its maxValue.
        /// </summary>
        protected class GradientPoint
        {
            #region Public Constructors

            public GradientPoint(double time, double percents)
            {
                Time = time;
                Percents = percents;
            }

            #endregion Public Constructors

            #region Public Properties

            public double Time { get; private set; }
            public double Percents { get; private set; }

            #endregion Public Properties
        }

        #endregion Protected Properties

        #region Public Fields

        /// <summary>
        /// These colours are static and shared by every graph instance. The fields are public and
        /// writable, so replacing one affects later drawing of all graphs.
        /// </summary>
        public static Brush ABrush = new SolidColorBrush(Color.FromRgb(0X00, 0xB0, 0xF0));
        public static Brush BBrush = new SolidColorBrush(Color.FromRgb(0X00, 0x66, 0xCC));
        public static Brush CBrush = new SolidColorBrush(Color.FromRgb(0X00, 0xB0, 0x50));
        public static Brush DBrush = new SolidColorBrush(Color.FromRgb(0x31, 0x85, 0x9B));

        #endregion Public Fields
    }
}
