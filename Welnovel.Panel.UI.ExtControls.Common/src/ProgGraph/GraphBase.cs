/*
 * Abstract WPF element that lays a row of sections across its width and draws them around a graph
 * that a subclass supplies. On each render, DrawSections measures every section and treats NaN
 * widths as free. It shrinks the fixed sections when space is short, splits the leftover width by
 * coefficients that may be shared across the visible graphs of an attached IGraphManager, and then
 * draws backgrounds, graph, captions, borders, the analysis-time line and the start marker in that
 * order. Mouse movement maps X to a time through the subclass and shows it in a tooltip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common.Properties;
using Math=System.Math;
using Resources = Welnovel.Panel.UI.ExtControls.Common.Properties.Resources;

namespace Welnovel.Panel.UI.ExtControls.Common.ProgGraph
{
     /// <summary>
     /// Базовый класс для ГХ/время
     /// </summary>
     public abstract class GraphBase : FrameworkElement, INotifyPropertyChanged
     {
          protected const double GraphMinHeight = 5;
          /// <summary>
          /// In this class it only shifts the tooltip to the right of the cursor.
          /// </summary>
          protected const double TopMargin = 10;
          /// <summary>
          /// Space left under the section rectangles, and also how far the tooltip is raised above
          /// the cursor.
          /// </summary>
          protected const double BottomOffset = 20;
          /// <summary>
          /// Y coordinate at which every section rectangle starts.
          /// </summary>
          protected const double TopOffset = 20;

          protected static Brush DefaultSectionBrush = Brushes.Transparent;
          protected static Brush StartBrush = new SolidColorBrush(Color.FromRgb(237, 28, 36));
          protected static Brush StopBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));

          #region ctors

          /// <summary>
          /// Hooks visibility changes and builds one tooltip placed relative to this element. It
          /// assigns that tooltip as the element's ToolTip so OnMouseMove can move and reuse it.
          /// </summary>
          protected GraphBase()
          {
               IsVisibleChanged += VisibleChanged;
               Tooltip = new ToolTip
                         {
                              Placement = PlacementMode.Relative,
                              StaysOpen = true,
                              Background = Brushes.RoyalBlue,
                              Foreground = Brushes.White,
                              HasDropShadow = false,
                              PlacementTarget = this
                         };
               ToolTip = Tooltip;

          }

          #endregion

          /// <summary>
          /// Turns the cursor X into a time through GetTooltipTime, rounded to two decimals, and
          /// shows that time next to the cursor. For example, a cursor at (100, 50) puts the
          /// tooltip at offset (110, 30). A NaN time stays NaN after rounding, so it hides and
          /// closes the tooltip.
          /// </summary>
          protected override void OnMouseMove(MouseEventArgs e)
          {
               base.OnMouseMove(e);
               Point position = e.GetPosition(this);

               double time = Math.Round(GetTooltipTime(position.X), 2);

               Tooltip.HorizontalOffset = position.X + TopMargin;
               Tooltip.VerticalOffset = position.Y - BottomOffset;
               Tooltip.Content = string.Format(Properties.Resources.GraphBase_TimeLabel, time);
               Tooltip.Visibility = !double.IsNaN(time) ? Visibility.Visible : Visibility.Collapsed;

               Tooltip.IsOpen = Tooltip.Visibility == Visibility.Visible;

               if (Tooltip.Visibility == Visibility.Visible)
                    Tooltip.StaysOpen = true;
          }

          /// <summary>
          /// Only collapses the tooltip; the next mouse move shows it again when the time is a
          /// number.
          /// </summary>
          protected override void OnMouseLeave(MouseEventArgs e)
          {
               base.OnMouseLeave(e);
               Tooltip.Visibility = Visibility.Collapsed;
          }

          /// <summary>
          /// Reads the attached manager property on this element. It is null when the property is
          /// unset or holds no IGraphManager, and then DrawSections uses only this graph's own
          /// coefficients.
          /// </summary>
          protected IGraphManager GraphManager
          {
               get
               {
                    return GetValue(ProgGraph.GraphManager.AttachedManagerProperty) as IGraphManager;
               }
          }

          protected readonly ToolTip Tooltip;

          /// <summary>
          /// Redraws only when the element becomes visible; hiding it triggers nothing.
          /// </summary>
          private void VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
          {
               if (!(bool) e.NewValue)
                    return;
               InvalidateVisual();
          }

          private readonly List<SectionBase> _sections = new List<SectionBase>();

          /// <summary>
          /// Секции графика
          /// </summary>
          protected List<SectionBase> Sections
          {
               get { return _sections; }
          }

          // ReSharper disable once UnusedParameter.Local
          private static void ParamChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
          {

          }

          /// <summary>
          /// AffectsRender makes each new Param trigger OnRender.
          /// </summary>
          public static readonly DependencyProperty ParamProperty = DependencyProperty.Register("Param", typeof(Param), typeof(GraphBase), (new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, ParamChanged)));
          /// <summary>
          /// Текущий параметр
          /// </summary>
          public Param Param
          {
               get
               {
                    return (Param)GetValue(ParamProperty);
               }
               set
               {
                    SetValue(ParamProperty, value);
               }
          }


          public static readonly DependencyProperty AnalysisTimeProperty = DependencyProperty.Register("AnalysisTime", typeof(double), typeof(GraphBase), (new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender)));
          /// <summary>
          /// Время анализа
          /// </summary>
          public double AnalysisTime
          {
               get
               {
                    return (double)GetValue(AnalysisTimeProperty);
               }
               set
               {
                    SetValue(AnalysisTimeProperty, value);
               }
          }

          public static readonly DependencyProperty ElapsedTimeProperty = DependencyProperty.Register("ElapsedTime", typeof(double), typeof(GraphBase), (new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender)));
          /// <summary>
          /// Прошедшее время
          /// </summary>
          public double ElapsedTime
          {
               get
               {
                    return (double)GetValue(ElapsedTimeProperty);
               }
               set
               {
                    SetValue(ElapsedTimeProperty, value);
               }
          }


          /// <summary>
          /// Besides re-rendering, a new value raises PropertyChanged for HasProgramming so
          /// listeners read that abstract property again.
          /// </summary>
          public static readonly DependencyProperty ParamValueProperty = DependencyProperty.Register("ParamValue", typeof(object), typeof(GraphBase), (new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, (o, args) => ((GraphBase)o).RaisePropertyChanged("HasProgramming"))));
          /// <summary>
          /// Значение параметра
          /// </summary>
          public object ParamValue
          {
               get
               {
                    return (object)GetValue(ParamValueProperty);
               }
               set
               {
                    SetValue(ParamValueProperty, value);
               }
          }

          protected override void OnRender(DrawingContext drawingContext)
          {
               DrawSections(drawingContext);
          }

          protected virtual void DrawSections(DrawingContext context)
          {
               if (Sections.Count == 0)
                    return;
               // Width pass: each section's measure result is stored in ActualWidth, where NaN
               // marks a free section and a number marks a strict one.
               foreach (SectionBase sect in Sections)
               {
                    sect.ActualWidth = sect.WidthMeasure(this, context);
               }

               bool enlarge = false;

               SectionBase[] freeSections = Sections.Where(s => double.IsNaN(s.ActualWidth)).ToArray();
               SectionBase[] strictSections = Sections.Where(s => !double.IsNaN(s.ActualWidth)).ToArray();

               // Example: ActualWidth 600, strict widths 100 and 50, and one free section give
               // freeWidth 450, which is not below 100 × 1, so nothing is enlarged.
               double freeWidth = ActualWidth - strictSections.Sum((s) => s.ActualWidth);

               // This check uses Max over the strict sections and is skipped when every section is
               // free.
               if (strictSections.Length != 0 && freeWidth < strictSections.Max((s) => s.ActualWidth) * freeSections.Length)
               {
                    enlarge = true;
                    // Example: ActualWidth 300, strict widths 100 and 150, and two free sections:
                    // 50 < 150 × 2, so freeWidth becomes 150.
                    freeWidth = ActualWidth / 2;//если свободного места меньше, чем максимальная секция - раздуем
               }

               if (enlarge)
               {
                    double summand = strictSections.Sum((s) => s.ActualWidth);

                    foreach (SectionBase strictSection in strictSections)
                    {
                         // The strict sections share the other half in proportion to their
                         // measured widths. With the numbers above, summand 250 gives 60 and 90,
                         // and 60 + 90 + 150 fills the 300.
                         strictSection.ActualWidth = (ActualWidth - freeWidth) * (strictSection.ActualWidth / summand);
                    }
               }

               //пересчитываем коэффициенты
               double[] coeffs = null;
               // This block builds coefficients shared by all visible graphs; the local ones are
               // used only when no shared ones were built.
               if (GraphManager != null)
               {
                    // Only graphs that pass IsUserVisible take part, so hidden graphs do not
                    // change the split.
                    GraphBase[] graphBases = GraphManager.GetAllGraphs<GraphBase>((g) => g.IsUserVisible()).ToArray();

                    if (graphBases.Length != 0)
                    {
                         // Each graph computes coefficients for this graph's free sections. The
                         // first shared coefficient is the smallest across graphs and the second
                         // is the largest, and more than two coefficients throws.
                         double[][] maps = graphBases.Select((g) => g.GetFreeSectionsCoeffs(freeSections)).ToArray();
                         int size = maps.Max((cb) => cb.Length);
                         if (size > 2)
                              throw new Exception(Properties.Resources.GraphBase_DrawSections_Exception);

                         coeffs = new double[size];
                         if (size > 1)
                              coeffs[1] = maps.Where((cb) => cb.Length > 1).Max((cb) => cb[1]);
                         if (size > 0)
                              coeffs[0] = maps.Where((cb) => cb.Length > 0).Min((cb) => cb[0]);
                    }
               }


               //вычисляем коэффициенты для свободных коэффициентов
               if (coeffs == null)
                    coeffs = GetFreeSectionsCoeffs(freeSections);


               for (int i = 0; i < freeSections.Length; i++)
               {
                    // Each free section gets freeWidth times its coefficient, so two free sections
                    // sharing 150 with default coefficients get 75 each; coeffs needs one entry
                    // per free section.
                    freeSections[i].ActualWidth = freeWidth * coeffs[i];
               }

               // здесь пока можно расставить границы секций
               ProcessSections(Sections, context, (section, drawingContext, rect) => section.DrawBackground(drawingContext, rect));

               // The subclass graph is drawn after the section backgrounds and before captions and
               // borders, so it covers the backgrounds but not the captions or borders; the
               // analysis line and the start marker come last, on top.
               DrawGraph(context);

               ProcessSections(Sections, context, (section, drawingContext, rect) => section.DrawCaptions(drawingContext, rect));
               ProcessSections(Sections, context, (section, drawingContext, rect) => section.DrawBorder(drawingContext, rect));

               DrawAnalysisTimeLine(context);

               DrawStart(context);
          }

          /// <summary>
          /// Maps an X coordinate in this element to a time; returning NaN hides the tooltip.
          /// </summary>
          protected abstract double GetTooltipTime(double x);

          /// <summary>
          /// Определяет коэффициенты для прямоугольников свободных секций. По умолчанию свободные секции делят пространство всем поровну
          /// </summary>
          protected virtual double[] GetFreeSectionsCoeffs(SectionBase[] sections)
          {
               // When a manager is attached, this is also called on other graphs with this graph's
               // free sections.
               double[] result = new double[sections.Length];

               // Example: four sections get 0.25 each. An empty array gives an empty result even
               // though 1.0 / 0 is infinity, because the loop never runs.
               var coeff = 1.0 / sections.Length;
               for (int i = 0; i < result.Length; i++)
               {
                    result[i] = coeff;
               }

               return result;
          }


          protected abstract void DrawGraph(DrawingContext context);
          /// <summary>
          /// Places the sections left to right, each starting where the previous one ended. Each
          /// spans from TopOffset down to BottomOffset above the bottom, with its height clamped at
          /// 0. Example: ActualHeight 100 and widths 60 and 90 give rectangles (0, 20, 60, 60) and
          /// (60, 20, 90, 60).
          /// </summary>
          protected void ProcessSections(IEnumerable<SectionBase> sections, DrawingContext drawingContext, Action<SectionBase, DrawingContext, Rect> action)
          {
               double left = 0;

               foreach (SectionBase sect in sections)
               {
                    action(sect, drawingContext, new Rect(left, TopOffset, sect.ActualWidth, Math.Max(ActualHeight - TopOffset - BottomOffset, 0)));
                    left += sect.ActualWidth;
               }
          }
          protected abstract void DrawAnalysisTimeLine(DrawingContext context);

          protected abstract void DrawStart(DrawingContext context);

          #region activity, requery and rebuild graph


          public abstract void Rebuild();

          public abstract bool HasProgramming { get; }
          #endregion

          #region INotifyPropertyChanged event
          public event PropertyChangedEventHandler PropertyChanged;
          #endregion

          #region protected methods

          /// <summary>
          /// Passes the event and the names to PropertyExtension.Raise; ParamValue changes use it
          /// for HasProgramming.
          /// </summary>
          protected void RaisePropertyChanged(params string[] properties)
          {
               PropertyExtension.Raise(PropertyChanged, this, properties);
          }
          #endregion
     }
}
