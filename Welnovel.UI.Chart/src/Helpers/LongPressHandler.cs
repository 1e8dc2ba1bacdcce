using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Welnovel.UI.Chart.Helpers {

  /// <summary>Provides methods for handling long mouse button press.</summary>
  public class LongPressHandler {

    /// <summary>
    /// Used only to scale the long-press delay to the user's double-click setting.
    /// </summary>
    static class Native {

      /// <summary>Gets the current double-click time in milliseconds.</summary>
      [DllImport("user32.dll")]
      public static extern uint GetDoubleClickTime();

    }

    private readonly Action<Point> _handler;

    private readonly Point _point;

    private readonly DispatcherTimer _timer;

    private readonly IDisposable _disposable;

    /// <summary>Start LongPress.</summary>
    /// <param name="element">A parent control</param>
    /// <param name="handler">A method to call.</param>
    public static void Start(IInputElement element, Action<Point> handler) {
      new LongPressHandler(element, handler);
    }

    /// <summary>Handle DragDrop.</summary>
    /// <param name="drag">Current position in the control coordinates.</param>
    /// <param name="action">Drag/drop operation.</param>
    private void OnDrag(Point drag, DragAction action) {
      var rect = new Rect(_point, drag);
      // Any end of the drag, or moving more than one pixel in either direction, cancels the long
      // press.
      if (action != DragAction.Continue || rect.Width > 1 || rect.Height > 1) { //скроллинг, отмена, движение мыши
        _timer.Stop();
      }
    }

    /// <summary>
    /// The drag handling is released before the handler runs, so the handler can start its own
    /// mouse capture.
    /// </summary>
    private void OnTimer(object sender, EventArgs e) {
      _timer.Stop();
      _disposable.Dispose();
      _handler(_point);
    }

    /// <summary>Initialize a new instance of this class.</summary>
    /// <param name="element">A parent control</param>
    /// <param name="handler">A method to call.</param>
    private LongPressHandler(IInputElement element, Action<Point> handler) {
      if (handler == null) {
        throw new ArgumentNullException("handler");
      }
      _handler = handler;
      //start a long press timer
      _point = Mouse.GetPosition(element);
      // Half the double-click time, e.g. 500 ms setting gives 250 ms.
      _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(Native.GetDoubleClickTime() * 0.5) };
      _timer.Tick += OnTimer;
      _timer.Start();
      //initialize drag/drop
      _disposable = DragDropHandler.Start(element, OnDrag);
    }
    
  }

}
