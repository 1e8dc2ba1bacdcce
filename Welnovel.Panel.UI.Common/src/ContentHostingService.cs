/*
 * Shows one piece of hosted content at a time in a single host control registered through
 * SetHostControl. The helper methods each build a message, confirmation, waiting, password or
 * command-list control and pass it to Show. Show replaces any current content, hooks the new
 * content's Exited event and returns a ManualResetEvent that is set when that content exits.
 * ContentExited then collapses the host and detaches the content. Until a host is set, Show
 * returns an event that nothing sets.
 */
using System.Linq;
using System.Threading;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.UI.Common.Controls;

namespace Welnovel.Panel.UI.Common
{
  using System;
  using System.Windows;
  
  public static class ContentHostingService
  {
    private static IHostControl _hostControl;

    /// <summary>
    /// Starts the host collapsed; passing null makes Show and ContentExited return early, so
    /// nothing is shown afterwards.
    /// </summary>
    public static void SetHostControl(IHostControl hostControl)
    {
      _hostControl = hostControl;
      if (_hostControl != null)
      {
        _hostControl.Visibility = Visibility.Collapsed;
      }
    }

    public static ManualResetEvent Show(IHostedContent content, Action onOk = null)
    {
      var manualResetEvent = new ManualResetEvent(false);
      if (_hostControl == null)
      {
        return manualResetEvent;
      }
      // The previous content is disposed and unhooked from ContentExited before it is replaced.
      if (_hostControl.HostedContent != null)
      {
        IHostedContent oldHostedContent = _hostControl.HostedContent;
        oldHostedContent.Dispose();
        oldHostedContent.Exited -= ContentExited;
      }
      // Clearing first means that re-showing the same instance still passes through null before it
      // is assigned again.
      _hostControl.HostedContent = null;
      _hostControl.HostedContent = content;
      if (content != null)
      {
        // Added before ContentExited, so on exit onOk runs and the event is set before the host is
        // collapsed, and a thread waiting on the event sees onOk's effects.
        content.Exited += delegate
        {
          if (onOk != null) onOk();
          manualResetEvent.Set();
        };
        content.Exited += ContentExited;
      }
      manualResetEvent.Reset();
      _hostControl.Visibility = Visibility.Visible;
      return manualResetEvent;
    }

    /// <summary>
    /// Hides the host and detaches its content, as an exit of the content does.
    /// </summary>
    public static void Hide()
    {
      ContentExited();
    }

    private static void ContentExited()
    {
      if (_hostControl == null)
      {
        return;
      }
      _hostControl.Visibility = Visibility.Collapsed;
      if (_hostControl.HostedContent != null)
      {
        _hostControl.HostedContent.Exited -= ContentExited;
      }
      _hostControl.HostedContent = null;
    }

    public static void ShowMessage(string message, Action onOk = null)
    {
      // Unlike the other helpers, this goes through PanelThreadHelper.BeginInvoke and returns
      // nothing, so callers cannot wait on the message closing.
      PanelThreadHelper.BeginInvoke(() => Show(new MessageBoxControl { Text = message }, onOk));
    }

    public static ManualResetEvent Confirm(string text, Action confirmAction, Action notConfirmAction = null, FrameworkElement editorControl = null, int autoAnswerTime = 0)
    {
      return Show(new ConfirmControl
      {
        ConfirmAction = confirmAction,
        NotConfirmAction = notConfirmAction,
        Text = text,
        EditorControl = editorControl,
        AutomaticAnswerTime = autoAnswerTime,
      });
    }

    public static void Wait(string text, Func<bool> closeCondition, Action exitAction = null)
    {
      Show(new WaitingControl
      {
        Text = text,
        CloseCondition = closeCondition,
        ExitAction = exitAction,
      });
    }

    public static void CheckPassword(string text, Action<string> check)
    {
      // A password prompt that is already showing is left in place rather than replaced by a
      // second one.
      if (_hostControl != null && _hostControl.Visibility == Visibility.Visible && _hostControl.HostedContent is PasswordControl)
      {
        return;
      }
      Show(new PasswordControl
      {
        Text = text,
        Check = check,
      });
    }

    public static void Commands(string title, IContentCommand[] commands, Action<IContentCommand> onCommand)
    {
      // Elements of other IContentCommand types are dropped by OfType, and a null array throws
      // ArgumentNullException.
      Show(new CommandsButtonControl
      {
        Header = title,
        Commands = commands.OfType<ContentCommand>().ToArray(),
        OnCommand = onCommand,
      });
    }
  }
}
