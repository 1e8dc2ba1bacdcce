/*
 * Describes one section of a graph: its caption, its brushes, its measured width and the last
 * rectangle it was drawn in. GraphBase first calls WidthMeasure, which creates the text renderer
 * from the owner on first use. It then sets ActualWidth and passes each section a rectangle for
 * DrawBackground, DrawCaptions and DrawBorder, each of which stores that rectangle in LastBounds.
 * DrawCaptions uses the renderer, so WidthMeasure must have run before it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welnovel.Panel.UI.ExtControls.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common.Properties;
using Math = System.Math;

namespace Welnovel.Panel.UI.ExtControls.Common.ProgGraph
{
     /// <summary>
     /// Базовый класс для построения секций на графике
     /// </summary>
     public abstract class SectionBase
     {
          /// <summary>
          /// Created once from the first owner passed to WidthMeasure, then reused for later
          /// measures and captions.
          /// </summary>
          private TextRender _render;

          /// <summary>
          /// Название
          /// </summary>
          public string Name
          {
               get
               {
                    return _name;
               }
               set
               {
                    _name = value;
               }
          }


          /// <summary>
          /// Цвет фона
          /// </summary>
          public Brush Background
          {
               get
               {
                    return _background;
               }
               set
               {
                    _background = value;
               }
          }

          /// <summary>
          /// Цвет шрифта
          /// </summary>
          public Brush Foreground
          {
               get
               {
                    return _foreground;
               }
               set
               {
                    _foreground = value;
               }
          }

          /// <summary>
          /// Цвет границ
          /// </summary>
          public Brush Border
          {
               get
               {
                    return _border;
               }
               set
               {
                    _border = value;
               }
          }


          /// <summary>
          /// Фактическая ширина
          /// </summary>
          public double ActualWidth { get; set; }

          /// <summary>
          /// Минимальная ширина
          /// </summary>
          public double MinWidth { get; set; }

          /// <summary>
          /// Последняя область рисования секции
          /// </summary>
          public Rect LastBounds { get; private set; }

          #region public methods

          /// <summary>
          /// Рисует фоновый прямоугольник
          /// </summary>
          /// <param name="context">Контекст рисования</param>
          /// <param name="drawingPlace">Область рисования</param>
          public virtual void DrawBackground(DrawingContext context, Rect drawingPlace)
          {

               // Fills and outlines with the same brush, so the 1-pixel edge matches the fill.
               context.DrawRectangle(Background, new Pen(Background, 1), drawingPlace);
               LastBounds = drawingPlace;

          }

          /// <summary>
          /// Рисование подписи
          /// </summary>
          /// <param name="context">Контекст рисования</param>
          /// <param name="drawingPlace">Область рисования секции</param>
          public virtual void DrawCaptions(DrawingContext context, Rect drawingPlace)
          {
               // Rectangles less than one unit wide get no caption.
               if (drawingPlace.Width < 1)
                    return;
               
               FormattedText text =
                    _render.GetFormattedText(Name, TextAlignment.Left);
               text.SetForegroundBrush(Foreground);
               // Wraps the caption at the section width.
               text.SetMaxTextWidths(new[] { drawingPlace.Width });
               // The caption is centred horizontally, and its top is placed at drawingPlace.Height
               // + 19 rather than at an offset from the rectangle's top. Example: a 90-wide
               // rectangle at left 60 with height 60 and a 50-wide text draws at (80, 79).
               context.DrawText(text, new Point(drawingPlace.Left + (drawingPlace.Width - text.Width) / 2, drawingPlace.Height + 1 * 12 + 7));
               LastBounds = drawingPlace;

          }

          /// <summary>
          /// Рисование границ секции
          /// </summary>
          /// <param name="context">Контекст рисования</param>
          /// <param name="drawingPlace">Область рисования секции</param>
          public virtual void DrawBorder(DrawingContext context, Rect drawingPlace)
          {
               // The transparent fill keeps whatever was drawn earlier visible; only the 1-pixel
               // outline uses Border.
               context.DrawRectangle(Brushes.Transparent, new Pen(Border, 1), drawingPlace);
               LastBounds = drawingPlace;

          }


          /// <summary>
          /// Определяет ширину секции.
          /// </summary>
          public virtual double WidthMeasure(DependencyObject owner, DrawingContext context)
          {
               _render = _render ?? new TextRender(owner);

               // Text width plus 5, but never less than MinWidth: a 42-wide caption gives 47, or
               // 60 when MinWidth is 60.
               return Math.Max(_render.GetFormattedText(Name, TextAlignment.Left).Width + 5, MinWidth);
          }
          #endregion

          #region private fields

          /// <summary>
          /// Defaults are a sky-blue fill, a black caption, a white border and an empty name.
          /// </summary>
          private Brush _background = BrushHelper.Create(Colors.SkyBlue);
          private Brush _foreground = Brushes.Black;
          private Brush _border = Brushes.White;
          private string _name = string.Empty;

          #endregion
     }
}
