/*
 * Forwards messages to a delegate set through SetMessageDelegate; each message is preceded by an
 * empty one in the same color.
 */
namespace Welnovel.Panel.UI.Common
{
  using System;

  public static class PopupMessageService
  {
    private static Action<string, uint> _showMessage;

    public static void ShowMessage(string message, uint color = 0xFFFF0000)
    {
      // Before a delegate is set, messages are dropped.
      if (_showMessage == null) return;
      _showMessage(string.Empty, color);
      _showMessage(message, color);
    }

    public static void SetMessageDelegate(Action<string, uint> showMessage)
    {
      _showMessage = showMessage;
    }
  }
}
