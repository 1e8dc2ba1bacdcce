using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Welnovel.UI.Chart.Helpers {
  
  /// <summary>Wrapper class for .NET ToolTip control.</summary>
  public class ToolTipEx : ToolTip {
	  
    private readonly TimeSpan _showDelay;

    private readonly TimeSpan _showDuration;

    private readonly DispatcherTimer _timer = new DispatcherTimer();

    /// <summary>
    /// 0 idle, 1 waiting out the show delay, 2 open and waiting out the show duration.
    /// </summary>
    private int _phase;

    /// <summary>Show tooltip.</summary>
    /// <param name="value">New <see cref="Content"/> value.</param>
    public void Show(object value) {
      //починаем с того, что прячем текущий тултип
      IsOpen = false;
      if (value == null) {
        _phase = 0;
        _timer.Stop();
        return;
      }
      Content = value; 
      _phase = 1;
      _timer.Interval = _showDelay;
      _timer.Start();
    }

    /// <summary>
    /// One timer serves both phases by switching its interval; reaching phase 2's end goes back to
    /// idle through Show(null).
    /// </summary>
    private void OnTick(object sender, EventArgs e) {
      switch (_phase) {
        //delay timer
        case 1:
          _phase = 2;
          _timer.Interval = _showDuration;
          _timer.Start();
          IsOpen = true;
          break;
        //show timer
        case 2:
          Show(null);
          break;
      }
    }
    
    /// <summary>Initializes a new instance of <see cref="T:ToolTipEx"/> class.</summary>
    /// <param name="showDelay">Delay time before show.</param>
    /// <param name="showDuration">Duration time to show.</param>
    public ToolTipEx(TimeSpan showDelay, TimeSpan showDuration) {
      _showDelay = showDelay;
      _showDuration = showDuration;
      _timer.Tick += OnTick;
    }

  }
  
}
