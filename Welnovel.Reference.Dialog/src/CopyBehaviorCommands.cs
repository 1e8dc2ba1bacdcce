/*
 * Defines the two routed UI commands that the grid copy behavior binds to: Copy on Ctrl+C and
 * Paste on Ctrl+V, both owned by UIElement, with display texts from resources.
 */
using System.Windows.Input;
using Welnovel.Reference.Dialog.Properties;

namespace Welnovel.Reference.Dialog
{
  public static class CopyBehaviorCommands
  {
    public static RoutedUICommand Copy = new RoutedUICommand(
      Resources.CopyBehaviorCommands_Copy,
      "Copy",
      typeof(System.Windows.UIElement),
      new InputGestureCollection { new KeyGesture(Key.C, ModifierKeys.Control) });

    public static RoutedUICommand Paste = new RoutedUICommand(
      Resources.CopyBehaviorCommands_Paste,
      "Paste",
      typeof(System.Windows.UIElement),
      new InputGestureCollection { new KeyGesture(Key.V, ModifierKeys.Control) });
  }
}
