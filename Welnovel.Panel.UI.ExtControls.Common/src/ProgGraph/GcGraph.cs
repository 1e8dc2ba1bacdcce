/*
 * Base class for program charts that split their width into seven sections, in this list order: an
 * unnamed entry, waiting, ready, analysis, blowing, preparing and an unnamed exit.
 * RecomposeSections rebuilds that list and reassigns every section field. It runs in the
 * constructor, in Rebuild and whenever Prelaunch or Blowing changes; the last two also trigger a
 * repaint. Subclasses supply the curve and GetTimePoints, which are pixel x positions inside the
 * analysis section; the guide lines and the tooltip durations are both built from them. Section
 * drawing relabels the analysis section with AnalysisTime first and draws the green pre-launch
 * marker last, on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welnovel.Panel.UI.ExtControls.Common.Properties;

namespace Welnovel.Panel.UI.ExtControls.Common.ProgGraph
{
    /// <summary>
    /// Subclasses position their curves from the LastBounds of the section fields below.
    /// </summary>
    public abstract class GcGraph : GraphBase
    {
        /// <summary>
        /// These fields are replaced by new objects on every RecomposeSections call, so a section
        /// reference kept from before a rebuild no longer belongs to Sections.
        /// </summary>
        protected PassiveSection EnterSection;
        protected PassiveSection WaitingSection;
        /// <summary>
        /// Готов
        /// </summary>
        protected PassiveSection ReadySection;
        /// <summary>
        /// Анализ
        /// </summary>
        protected ActiveSection AnalysisSection;
        /// <summary>
        /// Продувка
        /// </summary>
        protected ActiveSection BlowingSection;
        /// <summary>
        /// Подготовка
        /// </summary>
        protected PassiveSection PreparingSection;
        protected PassiveSection ExitSection;

        /// <summary>
        /// Values are pixel x coordinates already scaled into the analysis section, not times; the
        /// scan in GetTooltipTime assumes they ascend.
        /// </summary>
        protected abstract double[] GetTimePoints();

        /// <summary>
        /// AffectsRender alone would only repaint; the callback also rebuilds the section list. The
        /// default is null, which both subclasses read as false.
        /// </summary>
        public static readonly DependencyProperty PrelaunchProperty = DependencyProperty.Register(
            "Prelaunch", typeof(bool?), typeof(GcGraph), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, PreStartChanged));

        /// <summary>
        /// Прелаунч
        /// </summary>
        public bool? Prelaunch
        {
            get { return (bool?)GetValue(PrelaunchProperty); }
            set { SetValue(PrelaunchProperty, value); }
        }

        /// <summary>
        /// The type check lets the callback ignore any object that is not a GcGraph; a graph
        /// recomposes first so the repaint sees fresh sections.
        /// </summary>
        private static void PreStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcGraph graph = d as GcGraph;
            if (graph == null)
                return;
            graph.RecomposeSections();
            graph.InvalidateVisual();
        }

        /// <summary>
        /// Same pattern as Prelaunch: null by default, and a change rebuilds the sections and
        /// repaints.
        /// </summary>
        public static readonly DependencyProperty BlowingProperty = DependencyProperty.Register(
            "Blowing", typeof(bool?), typeof(GcGraph), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, IsBlowingChanged));

        /// <summary>
        /// Продувка
        /// </summary>
        public bool? Blowing
        {
            get { return (bool?)GetValue(BlowingProperty); }
            set { SetValue(BlowingProperty, value); }
        }

        private static void IsBlowingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcGraph graph = d as GcGraph;
            if (graph == null)
                return;
            graph.RecomposeSections();
            graph.InvalidateVisual();
        }

        /// <summary>
        /// Static, so every instance shares these brushes; three start as the inherited
        /// DefaultSectionBrush, and RecomposeSections reads them each time it builds sections.
        /// </summary>
        protected static Brush PreLaunchBrush = new SolidColorBrush(Color.FromRgb(34, 193, 76));
        protected static Brush AnalysisTimeLineBrush = Brushes.DarkGray;
        protected static Brush AnalysisSectionBrush = DefaultSectionBrush;
        protected static Brush BlowingSectionBrush = DefaultSectionBrush;
        protected static Brush OtherSectionsBrush = DefaultSectionBrush;
        protected static Brush GraphBrush = new SolidColorBrush(Color.FromRgb(102, 198, 255));

        /// <summary>
        /// Building sections here keeps every section field non-null before the first draw, tooltip
        /// or time-point query.
        /// </summary>
        protected GcGraph()
        {
            RecomposeSections();
        }

        /// <summary>
        /// Sections is cleared and refilled with seven new sections in the order Enter, Waiting,
        /// Ready, Analysis, Blowing, Preparing, Exit; the subclasses' curves start at
        /// EnterSection's left and end at ExitSection's right.
        /// </summary>
        protected void RecomposeSections()
        {
            // The waiting section is created before the clear and only attached as the second
            // entry below.
            PassiveSection enter = new PassiveSection
            {
                Name = Properties.Resources.GraphBase_Waiting,
                Background = OtherSectionsBrush
            };
            // Clearing first keeps repeated calls from stacking extra sections.
            Sections.Clear();
            Sections.Add(EnterSection = new PassiveSection { Background = OtherSectionsBrush });
            Sections.Add(WaitingSection = enter);
            Sections.AddRange(new SectionBase[]
                                  {
                                      ReadySection = new PassiveSection
                                                         {
                                                             Name = Properties.Resources.GraphBase_Ready,
                                                             Background = OtherSectionsBrush
                                                         },
                                      AnalysisSection = new ActiveSection
                                                            {
                                                                Background = AnalysisSectionBrush,
                                                                Name = Properties.Resources.GraphBase_Analysis
                                                            },
                                  });
            Sections.Add(BlowingSection = new ActiveSection
                                              {
                                                  Background = BlowingSectionBrush,
                                                  Name = Properties.Resources.GraphBase_Blowing
                                              });
            Sections.AddRange(new SectionBase[]
                                  {
                                      PreparingSection = new PassiveSection
                                                             {
                                                                 Name = Properties.Resources.GraphBase_Preparing,
                                                                 Background = OtherSectionsBrush
                                                             },
                                      ExitSection = new PassiveSection { Background = OtherSectionsBrush }
                                  });
        }

        /// <summary>
        /// Draws a filled |sin x| shape sampled every 0.5 for x from 0 to 19.5, forty samples
        /// stretched across the full width and held 20 px inside the top and bottom edges; both
        /// subclasses here override it.
        /// </summary>
        protected override void DrawGraph(DrawingContext context)
        {
            List<Point> points = new List<Point>();
            for (double x = 0; x < 20; x += 0.5)
            {
                // For ActualHeight 100, sin x = 1 gives y = 100 - 60 - 20 = 20, and sin x = 0
                // gives y = 80.
                points.Add(new Point(x * ActualWidth / 20, ActualHeight - Math.Abs(Math.Sin(x)) * (ActualHeight - 20 - 20) - 20));
            }
            // The final point on the lower margin at the right edge lets the closed polygon end on
            // the baseline.
            points.Add(new Point(ActualWidth, ActualHeight - 20));

            context.DrawPolygon(GraphBrush, new Pen(GraphBrush, 1.0), points.ToArray(), FillRule.EvenOdd);
        }

        protected override void DrawSections(DrawingContext context)
        {
            // Re-formatted on every draw so the label tracks the current AnalysisTime.
            AnalysisSection.Name = String.Format(Properties.Resources.GcGraph_AnalysisSectionName, AnalysisTime);
            base.DrawSections(context);
            // Drawn after the inherited sections so the marker sits on top of them.
            DrawPreLaunch(context);
        }

        protected override void DrawAnalysisTimeLine(DrawingContext context)
        {
            // Guide lines run from 17 px above the bottom up to y = 1, at the pixel x values the
            // subclass returns; the 0.1 px pen keeps them faint.
            double y = ActualHeight - 17;
            double[] timePoints = GetTimePoints();
            foreach (double timePoint in timePoints)
            {
                context.DrawLine(new Pen(Brushes.White, 0.1), new Point(timePoint, y), new Point(timePoint, 1));
            }
        }

        /// <summary>
        /// Converts the pixel span of the time step under x into a duration. An x outside the
        /// analysis section gives NaN, and fewer than two time points give the whole AnalysisTime.
        /// </summary>
        protected override double GetTooltipTime(double x)
        {
            List<double> times = new List<double>();
            times.AddRange(GetTimePoints());
            // The analysis right edge is appended so the scan below always meets a value at least
            // as large as any x that passes the bounds check.
            times.Add(AnalysisSection.LastBounds.Right);
            if (x <= AnalysisSection.LastBounds.Left || x >= AnalysisSection.LastBounds.Right)
                return Double.NaN;
            bool isEmpty = times.Count < 3;
            if (isEmpty)
                return AnalysisTime;
            // koef is time per pixel: AnalysisTime 300 over a 600 px wide section gives 0.5.
            double koef = AnalysisTime / AnalysisSection.ActualWidth;
            int index = 0;
            if (x < times[0]) return Double.NaN;
            // Stops at the first time point not below x; stepping back one gives the start of the
            // step that contains x.
            while (x > times[index])
            {
                index++;
            }
            index--;
            // Only reached when x equals the first time point exactly, since an x below it already
            // returned NaN.
            if (index < 0) return AnalysisTime;
            // With koef 0.5, a step from 100 px to 250 px gives (250 - 100) * 0.5 = 75.
            return (times[index + 1] - times[index]) * koef;
        }

        protected override void DrawStart(DrawingContext context)
        {
            // The start marker is ElapsedTime scaled into the analysis section and capped at its
            // right edge: width 400, AnalysisTime 200 and ElapsedTime 50 put it 100 px from the
            // left edge.
            double koef = AnalysisSection.LastBounds.Width / AnalysisTime;
            double left = Math.Min(AnalysisSection.LastBounds.Left + ElapsedTime * koef, AnalysisSection.LastBounds.Right);
            context.DrawLine(new Pen(StartBrush, 3.0), new Point(left, 0.0), new Point(left, ActualHeight));
            // The stop marker always sits on the analysis section's right edge.
            left = AnalysisSection.LastBounds.Right;
            context.DrawLine(new Pen(StopBrush, 3.0), new Point(left, 0.0), new Point(left, ActualHeight));
        }

        protected virtual void DrawPreLaunch(DrawingContext context)
        {
            // This version draws the marker at the ready section's left edge without reading
            // Prelaunch.
            context.DrawLine(new Pen(PreLaunchBrush, 3.0), new Point(ReadySection.LastBounds.Left, 0.0), new Point(ReadySection.LastBounds.Left, ActualHeight));
        }



        /// <summary>
        /// GraphManager calls this on every graph it holds when a graph is added, removed or
        /// changes visibility.
        /// </summary>
        public override void Rebuild()
        {
            RecomposeSections();
            InvalidateVisual();
        }

    }
}
