/*
 * Tracks one mouse drag on an input element and reports it to a callback: Continue on each move,
 * Drop on left-button release, and Cancel with the start point on capture loss, right-button press
 * or Escape. The constructor captures the mouse and subscribes. Dispose undoes both and restores
 * Focusable, and each ending path calls Dispose before the callback.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Welnovel.UI.Chart.Helpers {
  
  public class DragDropHandler : IDisposable {

    private readonly Action<Point, DragAction> _handler;

    private readonly IInputElement _element;

    private readonly bool _focusable;

    private readonly Point _start;

    public static IDisposable Start(IInputElement element, Action<Point, DragAction> handler) {
      return new DragDropHandler(element, handler);
    }

    private void OnMouseMove(object sender, MouseEventArgs e) {
      // Capture can vanish without a LostMouseCapture event; then the drag ends silently and the
      // handler is not called.
      if (!_element.IsMouseCaptured) {//это когда мы отпустили кнопку мышки, но перешли в другую программу
        Dispose();
        return;
      }
      _handler(e.GetPosition(_element), DragAction.Continue);
    }

    private void OnMouseLeftButtonUp(object sender, MouseEventArgs e) {
      Dispose();
      _handler(e.GetPosition(_element), DragAction.Drop);
    }

    private void OnLostMouseCapture(object sender, MouseEventArgs e) {
      Dispose();
      _handler(_start, DragAction.Cancel);
    }

    /// <summary>
    /// Every key is marked handled while dragging, so other keyboard handling on the route does not
    /// see it.
    /// </summary>
    private void OnKeyDown(object sender, KeyEventArgs e) {
      e.Handled = true;
      if (e.Key == Key.Escape) {
        OnLostMouseCapture(sender, null);
      }
    }

    public void Dispose() {
      // Handlers are removed before capture is released, so ReleaseMouseCapture does not re-enter
      // OnLostMouseCapture and report a Cancel after a Drop.
      _element.MouseMove -= OnMouseMove;
      _element.MouseLeftButtonUp -= OnMouseLeftButtonUp;
      _element.LostMouseCapture -= OnLostMouseCapture;
      _element.MouseRightButtonDown -= OnLostMouseCapture;
      _element.KeyDown -= OnKeyDown;
      if (_element.IsMouseCaptured) {
        _element.ReleaseMouseCapture();
      }
      if (!_focusable) {
        _element.Focusable = false;
      }
    }

    private DragDropHandler(IInputElement element, Action<Point, DragAction> handler) {
      //check input
      if (element == null) {
        throw new ArgumentNullException("element");
      }
      if (handler == null) {
        throw new ArgumentNullException("handler");
      }
      //set values
      _element = element;
      _handler = handler;
      _focusable = _element.Focusable;
      // Made focusable so Focus can succeed and Escape arrives through KeyDown.
      if (!_focusable) {
        _element.Focusable = true;
      }
      //handle mouse up
      _start = Mouse.GetPosition(_element);
      // If the button is already up, the handler gets Cancel at once and nothing is subscribed;
      // Start still returns the instance.
      if (Mouse.LeftButton == MouseButtonState.Released) {
        OnLostMouseCapture(_element, null);
        return;
      }
      _element.CaptureMouse();
      _element.Focus();
      _element.MouseMove += OnMouseMove;
      _element.MouseLeftButtonUp += OnMouseLeftButtonUp;
      _element.LostMouseCapture += OnLostMouseCapture;
      _element.MouseRightButtonDown += OnLostMouseCapture;
      _element.KeyDown += OnKeyDown;
    }

  }
}
