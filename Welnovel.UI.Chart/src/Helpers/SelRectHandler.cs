using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.UI.Chart.Helpers;

namespace Welnovel.UI.Chart.Helpers {

  /// <summary>Класс выделения прямоугольной области.</summary>
  [System.ComponentModel.DesignTimeVisible(false)]
  public class SelRectHandler : Adorner {
    
    private readonly Action<Rect> _handler;

    private readonly AdornerLayer _adornerLayer;
    
    private readonly Pen _pen;

    private readonly Brush _brush;

    private readonly Point _start;

    private readonly bool _useY;

    private Point _drag;

    /// <summary>
    /// Clipped to the adorned element; without useY the band spans the full height and is shifted
    /// half a pixel to align with aliased edges.
    /// </summary>
    private Rect Rect {
      get {
        var rect = RenderSize;
        var sel = Rect.Intersect(new Rect(_start, _drag), new Rect(rect));
        if (!_useY) {
          return new Rect(sel.X-0.5, 0, sel.Width, rect.Height+0.5);
        }
        return sel;
      }
    }

    /// <summary>Запуск выделения прямоугольной области.</summary>
    /// <param name="handler">метод обработки выделения.</param>
    /// <param name="element">родительский элемент с помощью которого создается область.</param>
    /// <param name="useY">использовать высоу прямоугольной области.</param>
    public static void Start(UIElement element, bool useY, Action<Rect> handler) {
      new SelRectHandler(element, useY, handler);
    }

    protected override void OnRender(DrawingContext context) {
      context.DrawRectangle(_brush, _pen, Rect);
    }

    private void OnDrag(Point drag, DragAction action) {
      _drag = drag;
      if (action == DragAction.Continue) {
        InvalidateVisual();
        return;
      }
      _adornerLayer.Remove(this);
      if (action == DragAction.Cancel) {
        return;
      }
      var rect = Rect;
      //don't caring small rectangles for some cases
      if (_useY && (rect.Width <= 1 || rect.Height <= 1)) {
        return;
      }
      _handler(rect);
    }

    /// <summary>Инициализация класса <see cref="SelRectHandler"/>.</summary>
    /// <param name="element">Родительский элемент.</param>
    /// <param name="useY">Использовать высоу прямоугольной области.</param>
    /// <param name="handler">Метод, вызываемый после завершения выделения.</param>
    private SelRectHandler(UIElement element, bool useY, Action<Rect> handler)
      : base(element) {
      //check
      if (handler == null) {
        throw new ArgumentNullException("handler");
      }
      _handler = handler;
      //create adorner layer
      _adornerLayer = AdornerLayer.GetAdornerLayer(element);
      _adornerLayer.Remove(this);
      _adornerLayer.Add(this);
      //create other properties
      _useY = useY;
      // Start and current point are the same, so the first render draws an empty rectangle.
      _start = _drag = Mouse.GetPosition(element);
      _pen = new Pen(SystemColors.HighlightBrush, 1);
      _pen.Freeze();
      // A clone is needed because the system brush is frozen and its opacity cannot be changed.
      _brush = SystemColors.HighlightBrush.CloneCurrentValue();
      _brush.Opacity = 0.25;
      _brush.Freeze();
      //clip sel-rect
      IsClipEnabled = true;
      RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
      //obtain mouse handling
      DragDropHandler.Start(element, OnDrag);
    }

  }

}
